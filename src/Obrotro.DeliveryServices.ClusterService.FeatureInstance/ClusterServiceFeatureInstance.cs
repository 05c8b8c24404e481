// The suite's cluster service feature instance (no part holds it), written from its callers:
// 191's Add-/Remove-DSClusterService and the instance data they pass.
namespace Obrotro.DeliveryServices.ClusterService.FeatureInstance
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Obrotro.DeliveryServices.Framework.Deployment;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Configuration;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Service;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
    using Obrotro.DeliveryServices.Framework.Feature.Data;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

    /// <summary>
    /// The cluster service instance that Add-DSClusterService creates (class
    /// 26195210-67DA-430A-AD9B-BFBE07BC1789) and Remove-DSClusterService deletes.
    /// </summary>
    public class ClusterServiceFeatureInstance : BasicFeatureInstanceBase<ClusterServiceDeployer>
    {
        public ClusterServiceFeatureInstance(Guid instanceId, Guid classId, Guid parentInstanceId, InstanceProperties data,
                                             bool deployed, IList<FeatureDependency> additionalDependencies)
            : base(instanceId, classId, parentInstanceId, data, deployed, additionalDependencies)
        {
        }

        /// <summary>
        /// Copies the service host first: a deployment checks every step's prerequisites before it
        /// runs any, so the configuration steps, which need the copied file, run in a second one.
        /// </summary>
        public override void Deploy(IFeatureInstance parent, InstanceProperties data, bool isUpgrade)
        {
            base.Deploy(parent, data, isUpgrade);
            var deployer = new ClusterServiceDeployer { Instance = this };
            deployer.Steps = deployer.GetConfigurationSteps();
            try
            {
                deployer.Execute();
            }
            catch
            {
                IsDeployed = false;
                throw;
            }
        }
    }

    /// <summary>
    /// Copies the class's template files (the service host) to the deploy folder, writes the cluster join
    /// service's modules and services and the event source into the host's configuration and starts the
    /// service when asked; retract stops it and removes the folder.
    /// </summary>
    public class ClusterServiceDeployer : BasicFeatureDeployerBase
    {
        public const string MergeFileName = "ClusterService.merge.xml";
        public const string DefaultWindowsServiceName = "ObrotroClusterService";
        private static readonly TimeSpan StartTimeoutPeriod = TimeSpan.FromSeconds(300);
        private static readonly TimeSpan ShutdownTimeoutPeriod = TimeSpan.FromSeconds(30);

        public override string ConfigurationFileName
        {
            get { return "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe.config"; }
        }

        private string WindowsServiceName
        {
            get
            {
                string name;
                return Instance.ReadOnlyData.TryGetValue("WindowsServiceName", out name) && !string.IsNullOrEmpty(name) ? name : DefaultWindowsServiceName;
            }
        }

        public override List<DeploymentStep> GetDeploymentSteps()
        {
            FeatureClass featureClass = Instance.FrameworkController.GetClass(Instance.ClassType);
            Directory.CreateDirectory(Instance.Path);
            return new List<DeploymentStep> { new CopyTemplateFilesStep(featureClass.DirectoryPath, featureClass.TemplateFiles, Instance.Path) };
        }

        /// <summary>
        /// The steps that run once the service host is in the deploy folder.
        /// </summary>
        public List<DeploymentStep> GetConfigurationSteps()
        {
            string mergeFile = Path.Combine(Path.GetDirectoryName(typeof(ClusterServiceDeployer).Assembly.Location), MergeFileName);
            var steps = new List<DeploymentStep> { new MergeConfigurationStep(mergeFile, Path.Combine(Instance.Path, ConfigurationFileName), false) };

            string value;
            if (Instance.Data.TryGetValue("EventSource", out value) && !string.IsNullOrEmpty(value))
            {
                steps.Add(new SetEventSourceStep(null, Instance.Path, ConfigurationFileName, value, EventLoggerConstants.EventLoggerConfigPath));
            }

            if (Instance.Data.TryGetValue("StartService", out value) && bool.Parse(value))
            {
                steps.Add(new StartServiceStep(WindowsServiceName, StartTimeoutPeriod));
            }

            return steps;
        }

        public override List<DeploymentStep> GetRetractSteps()
        {
            // A service that does not stop in time fails with ServiceOperationTimeOutException.
            return new List<DeploymentStep>
            {
                new StopServiceStep(WindowsServiceName, ShutdownTimeoutPeriod),
                new RemoveDirectoryStep(Instance.Path)
            };
        }
    }
}
