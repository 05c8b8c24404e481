namespace Obrotro.StoreFront.Model.Authentication
{
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// The form protocol Forms protocol
    /// </summary>
    public class FormsProtocol : IAuthenticationSettingsObject
    {
        /// <summary>
        /// Gets or sets the template path.
        /// </summary>
        public string TemplatePath { get; set; }

        /// <summary>
        /// Gets or sets the compiled path.
        /// </summary>
        public string CompiledPath { get; set; }

        #region IConfigObject Members

        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns>An duplicate of this object</returns>
        public IAuthenticationSettingsObject Clone()
        {
            // Both paths are strings, so this member-wise copy is independent of the original. A
            // property added later must be copied here too.
            return new FormsProtocol { CompiledPath = CompiledPath, TemplatePath = TemplatePath };
        }
        #endregion
    }
}
