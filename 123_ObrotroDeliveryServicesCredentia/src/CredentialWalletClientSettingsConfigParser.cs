using Obrotro.DeliveryServices.Configuration.Helpers;


namespace Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration
{
    /// <summary>
    /// This class exposes the credentials wallet client service section data.
    /// </summary>
    public class CredentialWalletClientSettingsConfigParser
    {
        /// <summary>
        /// Group and section names are joined by a slash.
        /// </summary>
        private const string DefaultSectionPath = "obrotro.deliveryservices/credentialWalletClient";

        private readonly string sectionPath;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sectionPath">Specifies the custom section path used for the credential wallet client service setting.</param>
        public CredentialWalletClientSettingsConfigParser(string sectionPath)
        {
            // Null or empty falls back to the default path, so the parameterless constructor and
            // this one agree.
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }
            this.sectionPath = sectionPath;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public CredentialWalletClientSettingsConfigParser() : this(DefaultSectionPath)
        {
        }

        /// <summary>
        /// Returns the <see cref="CredentialWalletClientProxySettings"/>.
        /// A new instance of <see cref="CredentialWalletClientProxySettings"/> will be returned if the credential wallet client service settings section does not exist.
        /// </summary>
        /// <returns>Instance of <see cref="CredentialWalletClientProxySettings"/>.</returns>
        public CredentialWalletClientProxySettings CreateCredentialWalletClientSettings()
        {
            // The "as" cast yields null both when the section is absent and when it is declared
            // with another type.
            var credentialWalletClientSection = ConfigurationUtil.GetSection(sectionPath) as CredentialWalletClientSection;
            
            // A missing section gives settings with a null Endpoint rather than an error, so
            // callers must check Endpoint.
            return credentialWalletClientSection == null
                ? new CredentialWalletClientProxySettings()
                : credentialWalletClientSection.CredentialWalletClientSettings;
        }
    }
}
