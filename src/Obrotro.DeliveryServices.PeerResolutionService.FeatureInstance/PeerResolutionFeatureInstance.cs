// The suite's peer resolution feature instance (no part holds it), written from its callers: 044's
// Add-/Remove-DSPeerResolutionService and the instance data they pass.
namespace Obrotro.DeliveryServices.PeerResolutionService.FeatureInstance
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

    /// <summary>
    /// The peer resolution service instance that Add-DSPeerResolutionService creates (class
    /// 030DE786-4C97-4DD1-A03A-DCEF2BB58E8C) and Remove-DSPeerResolutionService deletes.
    /// </summary>
    public class PeerResolutionFeatureInstance : BasicFeatureInstanceBase<PeerResolutionDeployer>
    {
        public PeerResolutionFeatureInstance(Guid instanceId, Guid classId, Guid parentInstanceId, InstanceProperties data,
                                             bool deployed, IList<FeatureDependency> additionalDependencies)
            : base(instanceId, classId, parentInstanceId, data, deployed, additionalDependencies)
        {
        }
    }

    /// <summary>
    /// Copies the class's template files (the service host) to the deploy folder, writes the peer
    /// resolution module, its "pnrs" service and the event source into the host's configuration, and
    /// starts the service when asked; retract stops the service and removes the folder.
    /// </summary>
    public class PeerResolutionDeployer : BasicFeatureDeployerBase
    {
        public const string DefaultWindowsServiceName = "Obrotro Peer Resolution Service";
        public const string DefaultEventSourceName = DefaultWindowsServiceName;
        public const string MergeFileName = "PeerResolution.config.merge";
        public static readonly TimeSpan StartTimeoutPeriod = TimeSpan.FromSeconds(300);
        public static readonly TimeSpan ShutdownTimeoutPeriod = TimeSpan.FromSeconds(30);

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
            string mergeFile = Path.Combine(Path.GetDirectoryName(typeof(PeerResolutionDeployer).Assembly.Location), MergeFileName);
            var steps = new List<DeploymentStep>
            {
                new CopyTemplateFilesStep(featureClass.DirectoryPath, featureClass.TemplateFiles, Instance.Path),
                new MergeCopiedConfigurationStep(mergeFile, Instance.ConfigLocation)
            };

            string value, eventSource;
            bool createDefaultEventSource = Instance.Data.TryGetValue("CreateDefaultEventSource", out value) && bool.Parse(value);
            if (createDefaultEventSource)
            {
                eventSource = DefaultEventSourceName;
                steps.Add(new CreateEventSourceStep(EventLoggerConstants.DefaultEventLog, eventSource));
            }
            else
            {
                Instance.Data.TryGetValue("EventSource", out eventSource);
            }

            // The service account is granted its rights where the Windows service is registered.
            steps.Add(new SetEventSourceStep(null, Instance.Path, ConfigurationFileName, eventSource, EventLoggerConstants.EventLoggerConfigPath));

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

    /// <summary>
    /// Merges into the configuration that the copy step before it writes, so its checks wait until
    /// it runs (the deployment checks every step before the first one runs).
    /// </summary>
    public class MergeCopiedConfigurationStep : MergeConfigurationStep
    {
        public MergeCopiedConfigurationStep(string fullMergeFilePath, string fullConfigFilePath)
            : base(fullMergeFilePath, fullConfigFilePath, false)
        {
        }

        public override void CheckPrerequisites()
        {
        }

        public override void Execute(IDictionary<string, object> propertyBag)
        {
            base.CheckPrerequisites();
            base.Execute(propertyBag);
        }
    }
}
