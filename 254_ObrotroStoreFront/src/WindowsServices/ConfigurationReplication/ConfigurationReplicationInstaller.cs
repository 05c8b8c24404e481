/*
 * Registers the configuration replication Windows service as a feature through InstallServiceBase,
 * then returns the feature as read back from configuration. ServiceName and InternalName return
 * the same string here, unlike in the cluster installer.
 */
using System;
using System.Diagnostics;
using Obrotro.StoreFront.ConfigurationManager.Deployment;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.ConfigurationManager.Interfaces;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.WindowsServices.ConfigurationReplication;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.WindowsServices.ConfigurationReplication
{
    public class ConfigurationReplicationInstaller : InstallServiceBase
    {
        protected override string ServiceName => InternalName;

        protected override string FriendlyName => "Obrotro Configuration Replication Service";

        protected override string InternalName => "ObrotroConfigurationReplication";

        public ConfigurationReplicationInstaller(IFrameworkManagement management, ICertificateManagement certificateManagement, ISecurityGroupManagement securityGroupManagement)
            : base(management, certificateManagement, securityGroupManagement)
        {
        }


        /// <summary>
        /// Registers the feature with a fixed instance GUID and starts the service by default, then
        /// reads the feature back through a ConfigurationReplicationServiceFactory. Note that
        /// startService comes before eventSource, the reverse of AddClusterService. folder is
        /// passed on without a null check of its own, and there is no start delay. The GUID is a
        /// local variable, so no extra parameters are added.
        /// </summary>
        public ConfigurationReplicationService AddConfigurationReplication(string folder, bool startService = true, string eventSource = null)
        {
            Trace.WriteLine($"ConfigurationReplicationInstaller::AddConfigurationReplication: Using folder name {folder}");

            try
            {
                var crFeatureType = FeatureConstants.ConfigurationReplicationType;
                var requiredInstanceId = new Guid("A56E0A1B-661B-4cd9-8802-89E34C0E989F");
                Add(crFeatureType, folder, requiredInstanceId, eventSource, startService);

                return (ConfigurationReplicationService)FrameworkManagement.GetConfigBasedFeature(new ConfigurationReplicationServiceFactory());
            }
            catch (Exception ex)
            {
                // Traces the failure with the folder and rethrows the original exception.
                Trace.WriteLine($"ConfigurationReplicationInstaller::AddConfigurationReplication: Failed to add Configuration Replication Windows Service: Folder: {folder}, {ex}");
                throw;
            }
        }


    }
}
