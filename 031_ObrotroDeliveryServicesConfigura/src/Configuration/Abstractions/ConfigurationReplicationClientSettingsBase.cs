namespace Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Abstractions
{
    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    /// <summary>
    /// Describes the base implementation for IConfigurationReplicationClientSettings.
    /// </summary>
    public class ConfigurationReplicationClientSettingsBase : IConfigurationReplicationClientSettings
    {
        /// <summary>
        /// Gets or sets the endpoint.
        /// </summary>
        public IClientEndpoint Endpoint { get; set; }
    }
}
