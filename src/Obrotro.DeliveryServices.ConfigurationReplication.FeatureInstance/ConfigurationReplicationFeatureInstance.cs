// The suite's configuration replication feature instance (no part holds it), written from its callers:
// 032's Add-/Remove-DSConfigurationReplication and the instance data they pass.
namespace Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance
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
    /// The timeouts the replication cmdlets give their client of the local service.
    /// </summary>
    public static class Constants
    {
        public static readonly TimeSpan OpenTimeout = TimeSpan.FromMinutes(2);
        public static readonly TimeSpan CloseTimeout = TimeSpan.FromMinutes(2);
        public static readonly TimeSpan SendTimeout = TimeSpan.FromMinutes(10);
    }

    /// <summary>
    /// The configuration replication instance that Add-DSConfigurationReplication creates (class
    /// E6BB3590-D9BD-4e76-8D4D-A340A8635413) and Remove-DSConfigurationReplication deletes.
    /// </summary>
    public class ConfigurationReplicationFeatureInstance : BasicFeatureInstanceBase<ConfigurationReplicationDeployer>
    {
        public ConfigurationReplicationFeatureInstance(Guid instanceId, Guid classId, Guid parentInstanceId, InstanceProperties data,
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
            var deployer = new ConfigurationReplicationDeployer { Instance = this };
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
    /// Copies the class's template files (the service host) to the deploy folder, writes the replication
    /// service's module and settings and the event source into the host's configuration and starts the
    /// service when asked; retract stops it and removes the folder.
    /// </summary>
    public class ConfigurationReplicationDeployer : BasicFeatureDeployerBase
    {
        public const string MergeFileName = "ConfigurationReplication.merge.xml";
        public const string DefaultWindowsServiceName = "ObrotroConfigurationReplication";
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
            string mergeFile = Path.Combine(Path.GetDirectoryName(typeof(ConfigurationReplicationDeployer).Assembly.Location), MergeFileName);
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
