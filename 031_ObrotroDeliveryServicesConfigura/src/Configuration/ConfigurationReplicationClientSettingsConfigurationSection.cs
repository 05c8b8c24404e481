/*
 * Binds the required clientEndpoint element of a configuration section and exposes it as client
 * settings, which are built from that element once and then cached for the section's lifetime.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration
{
    using System.Configuration;

    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Abstractions;
    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Wcf.Configuration;

    /// <summary>
    /// Describes the configuration replication client configuration.
    /// </summary>
    public class ConfigurationReplicationClientSettingsConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// The client endpoint key.
        /// </summary>
        private const string EndpointPropertyName = "clientEndpoint";

        /// <summary>
        /// The client settings instance
        /// </summary>
        private IConfigurationReplicationClientSettings clientSettings;

        /// <summary>
        /// Gets or sets the endpoint.
        /// </summary>
        [ConfigurationProperty(ConfigurationReplicationClientSettingsConfigurationSection.EndpointPropertyName, IsRequired = true)]
        public virtual ClientEndpointElement ClientEndpoint
        {
            // Reads the element through the ConfigurationSection indexer. Because the property is
            // marked IsRequired, loading a section that lacks the element fails with a
            // configuration error rather than returning null here.
            get { return (ClientEndpointElement)base[ConfigurationReplicationClientSettingsConfigurationSection.EndpointPropertyName]; }

            set { base[ConfigurationReplicationClientSettingsConfigurationSection.EndpointPropertyName] = value; }
        }

        /// <summary>
        /// Gets the configurationReplication client settings.
        /// </summary>
        public IConfigurationReplicationClientSettings ConfigurationReplicationClientSettings
        {
            get
            {
                // The settings are built on first access only, so assigning ClientEndpoint after
                // that does not change the cached settings object.
                if (this.clientSettings == null)
                {
                    this.clientSettings = new ConfigurationReplicationClientSettingsBase
                    {
                        Endpoint = this.ClientEndpoint.ClientEndpoint,
                    };
                }

                return this.clientSettings;
            }
        }
    }
}
