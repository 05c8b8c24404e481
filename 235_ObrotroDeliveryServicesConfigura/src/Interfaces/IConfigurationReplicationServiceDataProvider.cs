using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;

namespace Obrotro.DeliveryServices.ConfigurationApi.Provider.Interfaces
{
    /// <summary>
    ///     Contract that a Configuration Replication ServiceDataProvider must expose in order to be used in
    ///     SdkDeploymentDataProvider.
    /// </summary>
    public interface IConfigurationReplicationServiceDataProvider
    {
        /// <summary>
        ///     Gets a value indicating whether the <em>Obrotro Configuration Replication Agent (Service)</em>(<c>CcpAgent</c>) is
        ///     running on the local system.
        /// </summary>
        bool IsLocalServiceRunning { get; }

        /// <summary>
        ///     Gets the state of update.
        /// </summary>
        /// <returns>SynchronisationState.</returns>
        SynchronisationState GetUpdateState();
    }
}
