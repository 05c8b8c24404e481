namespace Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Interfaces
{
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    /// <summary>
    /// Describes the expected configuration replication client settings.
    /// </summary>
    public interface IConfigurationReplicationClientSettings
    {
        /// <summary>
        /// Gets the endpoint.
        /// </summary>
        IClientEndpoint Endpoint { get; }
    }
}
