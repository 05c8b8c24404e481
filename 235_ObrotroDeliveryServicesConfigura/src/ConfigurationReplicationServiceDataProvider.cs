// ReSharper disable once CheckNamespace
namespace Obrotro.DeliveryServices.ConfigurationApi.Provider
{
    using System;

    using Obrotro.DeliveryServices.ConfigurationApi.Provider.Interfaces;
    using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
    using Obrotro.StoreFront.WindowsServices.ConfigurationReplication;

    /// <summary>
    /// Implementation of service data provider for configuration replication
    /// </summary>
    public class ConfigurationReplicationServiceDataProvider : IConfigurationReplicationServiceDataProvider
    {
        private readonly ConfigurationReplicationServiceManagement management;

        public ConfigurationReplicationServiceDataProvider(ConfigurationReplicationServiceManagement management)
        {
            if (management == null)
            {
                throw new ArgumentNullException("management");
            }

            this.management = management;
        }

        /// <summary>
        /// The finalizer closes the management connection because the class is not disposable; the
        /// close happens only when the object is collected, at an unknown time.
        /// </summary>
        ~ConfigurationReplicationServiceDataProvider()
        {
            this.management.Close();
        }

        /// <summary>
        /// Gets a value indicating whether the local replication service is running
        /// </summary>
        /// <returns>True, if the service is running. False, otherwise</returns>
        public bool IsLocalServiceRunning
        {
            // Static check of the local service; it does not use the management instance.
            get
            {
                return ConfigurationReplicationServiceManagement.LocalServiceRunning;
            }
        }

        /// <summary>
        /// Gets the replication state for the local server
        /// </summary>
        /// <returns>The replication state of the server</returns>
        public SynchronisationState GetUpdateState()
        {
            // May throw when the service cannot be reached; the caller turns that into a
            // communication error.
            return this.management.GetUpdateStatus();
        }
    }
}
