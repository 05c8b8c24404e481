/*
 * Registers the cluster join Windows service as an installable feature through the inherited
 * InstallServiceBase machinery, then returns the feature as read back from configuration.
 * AddClusterService stores a fixed instance GUID in a field before it calls the inherited Add. The
 * CreateParameters override reads that same field and adds it as RequiredInstanceId, so the two
 * methods must run on one installer object.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.WindowsServices.Cluster;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Deployment;
using Obrotro.StoreFrontConfiguration;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFront.ConfigurationManager.Factory;
using Obrotro.StoreFront.ConfigurationManager.Interfaces;

namespace Obrotro.StoreFront.WindowsServices.Cluster
{
    public class ClusterInstaller : InstallServiceBase
    {
        /// <summary>
        /// Instance GUID shared between AddClusterService, which assigns it, and CreateParameters,
        /// which emits it.
        /// </summary>
        private Guid requiredInstanceId;

        protected override string ServiceName => "ObrotroClusterService";

        protected override string FriendlyName => "Obrotro Cluster Join Service";

        protected override string InternalName => "ClusterService";

        public ClusterInstaller(IFrameworkManagement management, ICertificateManagement certificateManagement, ISecurityGroupManagement securityGroupManagement)
            : base(management, certificateManagement, securityGroupManagement)
        {
        }

        /// <summary>
        /// Requires a folder, registers the cluster feature, then sleeps for startDelay seconds (5
        /// by default). It returns the feature rebuilt from configuration by a
        /// ClusterServiceFactory. Any failure is traced together with the folder and then rethrown.
        /// </summary>
        public ClusterService AddClusterService(string folder, string eventSource = null, bool startService = false, int startDelay = 5)
        {
            // Only folder is validated; a null eventSource is passed on to Add as is.
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            Trace.WriteLine($"ClusterInstaller::AddClusterService: Using folder name {folder}");

            try
            {
                var clusterFeatureType = FeatureConstants.ClusterServiceFeatureType;
                requiredInstanceId = new Guid("061EEA95-0B23-47E4-B982-9F683C06822B");
                Add(clusterFeatureType, folder, requiredInstanceId, eventSource, startService);

                // startDelay 5 gives a five-second sleep and 0 skips the wait. A negative value
                // makes Thread.Sleep throw, which the catch below traces and rethrows.
                var delay = TimeSpan.FromSeconds(startDelay);
                Trace.WriteLine($"ClusterInstaller::AddClusterService: Delay start waiting {delay.Seconds} seconds");
                Thread.Sleep(delay);

                Trace.WriteLine($"ClusterInstaller::AddClusterService: Completed addition of {folder}");

                return (ClusterService)FrameworkManagement.GetConfigBasedFeature(new ClusterServiceFactory());
            }
            catch (Exception ex)
            {
                // The bare throw keeps the original exception and its stack trace.
                Trace.WriteLine($"ClusterInstaller::AddClusterService: Failed to add Cluster Windows Service: Folder: {folder}, {ex}");
                throw;
            }
        }

        /// <summary>
        /// Extends the base parameter set with RequiredInstanceId. Dictionary.Add throws if the
        /// base set already holds that key.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<string, string> CreateParameters()
        {
            var parameters = base.CreateParameters();
            parameters.Add("RequiredInstanceId", requiredInstanceId.ToString());
            return parameters;
        }
    }
}
