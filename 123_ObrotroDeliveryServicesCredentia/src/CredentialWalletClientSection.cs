using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Wcf.Configuration;

namespace Obrotro.DeliveryServices.CredentialWallet.ClientProxy.Configuration
{
    /// <summary>
    /// This section is used to configure the credential wallet client service settings.
    /// </summary>
    public class CredentialWalletClientSection : ConfigurationSection
    {
        /// <summary>
        /// The attribute and the indexer must use this same key, so renaming it changes the
        /// expected XML attribute or element name.
        /// </summary>
        private const string EndpointPropertyName = "clientEndpoint";

        /// <summary>
        /// Represents the location of the credential wallet client endpoints.
        /// </summary>
        [ConfigurationProperty(EndpointPropertyName, IsRequired = true)]
        public virtual ClientEndpointElement ClientEndpoint
        {
            get { return (ClientEndpointElement)this[EndpointPropertyName]; }
            set { this[EndpointPropertyName] = value; }
        }


        /// <summary>
        /// Cached so repeated reads return the same settings instance.
        /// </summary>
        private CredentialWalletClientProxySettings clientSettings;
        /// <summary>
        /// Gets an instance of <see cref="CredentialWalletClientProxySettings"/>
        /// </summary>
        public CredentialWalletClientProxySettings CredentialWalletClientSettings
        {
            get
            {
                // Built once on first read; later changes to ClientEndpoint are not reflected in
                // the returned settings.
                return clientSettings ?? (
                    clientSettings = new CredentialWalletClientProxySettings
                    {
                        Endpoint = ClientEndpoint.ClientEndpoint,
                    });
            }
        }
    }
}
