namespace Obrotro.StoreFront.Model.Authentication
{
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    ///     The Authentication service settings specific to delegated forms authentication
    /// </summary>
    public class DelegatedFormsAuthentication : IAuthenticationSettingsObject
    {
        /// <summary>
        ///     Gets or sets a value indicating whether to include groups
        /// </summary>
        public bool IncludeGroups { get; set; }

        #region IConfigObject Members

        /// <summary>
        ///     Clones this object.
        /// </summary>
        /// <returns>An duplicate of this object</returns>
        public IAuthenticationSettingsObject Clone()
        {
            // IncludeGroups is the only state, so copying the flag gives an independent copy. A
            // property added later must be copied here too, or clones will lose it.
            return new DelegatedFormsAuthentication { IncludeGroups = IncludeGroups };
        }

        #endregion
    }
}
