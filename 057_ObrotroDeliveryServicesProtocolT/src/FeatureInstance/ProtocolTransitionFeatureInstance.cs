namespace Obrotro.DeliveryServices.ProtocolTransitionService.FeatureInstance
{
    #region using

    using System;
    using System.Collections.Generic;
    using Framework.Deployment;
    using Framework.Deployment.Steps;
    using Framework.Deployment.Steps.Service;
    using Framework.Feature;
    using Framework.Feature.Abstractions;
    using Framework.Feature.Data;
    using Installer;

    #endregion

    /// <summary>
    /// The protocol transition service instance that Add-DSProtocolTransitionService creates and
    /// Remove-DSProtocolTransitionService deletes; the framework builds it through the feature
    /// class's instance factory.
    /// </summary>
    public class ProtocolTransitionFeatureInstance : BasicFeatureInstanceBase<ProtocolTransitionDeployer>
    {
        public ProtocolTransitionFeatureInstance(Guid instanceId, Guid classId, Guid parentInstanceId, InstanceProperties data,
                                                 bool deployed, IList<FeatureDependency> additionalDependencies)
            : base(instanceId, classId, parentInstanceId, data, deployed, additionalDependencies)
        {
        }
    }

    /// <summary>
    /// Copies the class's template files (the service host and its configuration) to the deploy
    /// folder and starts the service when asked; retract stops it and removes the folder.
    /// </summary>
    public class ProtocolTransitionDeployer : BasicFeatureDeployerBase
    {
        public override string ConfigurationFileName
        {
            get { return Constants.ConfigurationFilename; }
        }

        public override List<DeploymentStep> GetDeploymentSteps()
        {
            FeatureClass featureClass = Instance.FrameworkController.GetClass(Instance.ClassType);
            var steps = new List<DeploymentStep> { new CopyTemplateFilesStep(featureClass.DirectoryPath, featureClass.TemplateFiles, Instance.Path) };

            string startService;
            if (Instance.Data.TryGetValue(Constants.StartServiceKey, out startService) && bool.Parse(startService))
            {
                steps.Add(new StartServiceStep(Constants.WindowsServiceName, Constants.StartTimeoutPeriod));
            }

            return steps;
        }

        public override List<DeploymentStep> GetRetractSteps()
        {
            // A service that does not stop in time fails with ServiceOperationTimeOutException.
            return new List<DeploymentStep>
                       {
                           new StopServiceStep(Constants.WindowsServiceName, Constants.ShutdownTimeoutPeriod),
                           new RemoveDirectoryStep(Instance.Path)
                       };
        }
    }
}
