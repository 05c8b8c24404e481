// The suite's credential wallet feature instance, written from its callers (Add-/Remove-DSCredentialWallet)
// on the framework's basic feature instance.
namespace Obrotro.DeliveryServices.CredentialWallet.FeatureInstance
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Framework.Deployment;
    using Framework.Deployment.Steps;
    using Framework.Deployment.Steps.Configuration;
    using Framework.Deployment.Steps.Service;
    using Framework.Feature;
    using Framework.Feature.Abstractions;
    using Framework.Feature.Data;
    using Framework.Feature.Interfaces;

    /// <summary>
    /// The credential wallet instance that Add-DSCredentialWallet creates and Remove-DSCredentialWallet
    /// deletes; the framework builds it through the feature class's instance factory.
    /// </summary>
    public class CredentialWalletFeatureInstance : BasicFeatureInstanceBase<CredentialWalletDeployer>
    {
        public CredentialWalletFeatureInstance(Guid instanceId, Guid classId, Guid parentInstanceId, InstanceProperties data,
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
            var deployer = new CredentialWalletDeployer { Instance = this };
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
    /// Copies the class's template files (the service host) to the deploy folder, writes the wallet's
    /// module, service and settings into the host's configuration (replicating to the server group
    /// when Cluster is true) and starts the service when asked; retract stops it and removes the folder.
    /// </summary>
    public class CredentialWalletDeployer : BasicFeatureDeployerBase
    {
        public const string ServiceHostConfigurationFileName = "Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.exe.config";
        public const string MergeFileName = "CredentialWallet.merge.xml";
        public const string DefaultWindowsServiceName = "ObrotroCredentialWallet";
        private static readonly TimeSpan StartTimeoutPeriod = TimeSpan.FromSeconds(300);
        private static readonly TimeSpan ShutdownTimeoutPeriod = TimeSpan.FromSeconds(30);

        public override string ConfigurationFileName
        {
            get { return ServiceHostConfigurationFileName; }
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
            string configuration = Path.Combine(Instance.Path, ConfigurationFileName);
            string mergeFile = Path.Combine(Path.GetDirectoryName(typeof(CredentialWalletDeployer).Assembly.Location), MergeFileName);
            var steps = new List<DeploymentStep> { new MergeConfigurationStep(mergeFile, configuration, false) };

            string value;
            if (Instance.Data.TryGetValue("Cluster", out value) && bool.Parse(value))
            {
                steps.Add(new SetConfigurationAttributeStep(configuration, "/configuration/obrotro.deliveryservices/inMemoryCredentialWallet", "replicateOnWrite", "true"));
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
