/*
 * Maps a configuration section with a required clientEndpoint element and turns it into the
 * settings object that DelegatedExplicitAuthenticationClientSettingsParser returns to callers.
 */
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration;
using JetBrains.Annotations;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Delegated.Configuration
{
    [PublicAPI]
    public class DelegatedExplicitAuthenticationClientConfigSection : ConfigurationSection
    {
        private const string EndpointPropertyName = "clientEndpoint";
        
        private DelegatedExplicitAuthenticationClientSettings clientSettings;

        [ConfigurationProperty(EndpointPropertyName, IsRequired = true)]
        public virtual ClientEndpointElement ClientEndpoint
        {
            get { return (ClientEndpointElement) base[EndpointPropertyName]; }
            set { base[EndpointPropertyName] = value; }
        }

        public DelegatedExplicitAuthenticationClientSettings DelegatedExplicitAuthenticationClientSettings
        {
            get
            {
                // Built on the first read and cached in clientSettings, so later reads return the
                // same instance, and an endpoint assigned through ClientEndpoint after that read
                // is not picked up.
                return clientSettings ?? (clientSettings = new DelegatedExplicitAuthenticationClientSettings
                {
                    Endpoint = ClientEndpoint.ClientEndpoint
                });
            }
        }
    }
}
