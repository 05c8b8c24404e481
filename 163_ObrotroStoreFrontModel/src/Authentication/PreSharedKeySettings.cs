namespace Obrotro.StoreFront.Model.Authentication
{
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    ///     The Authentication service settings specific to the Token authentication
    /// </summary>
    public class PreSharedKeySettings : IAuthenticationSettingsObject
    {
        /// <summary>
        ///     Gets or sets the trusted clients.
        /// </summary>
        public TrustedClients TrustedClients { get; set; }

        #region IConfigObject Members

        /// <summary>
        ///     Clones this object.
        /// </summary>
        /// <returns>An duplicate of this object</returns>
        public IAuthenticationSettingsObject Clone()
        {
            // Each trusted client is cloned, so changing a passphrase on the copy leaves this
            // instance untouched. TrustedClients must be non-null here.
            var c = new PreSharedKeySettings { TrustedClients = TrustedClients.Clone() }; 
            return c;
        }

        #endregion
    }
}
