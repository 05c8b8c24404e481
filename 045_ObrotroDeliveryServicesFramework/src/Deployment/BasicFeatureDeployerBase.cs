using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;

namespace Obrotro.DeliveryServices.Framework.Deployment
{
    /// <summary>
    /// Deployer of a BasicFeatureInstanceBase: names the configuration file in the deploy folder
    /// and the steps that deploy and retract the instance.
    /// </summary>
    public abstract class BasicFeatureDeployerBase : FeatureDeployment
    {
        public ConfigurableFeatureInstanceBase Instance { get; set; }

        public abstract string ConfigurationFileName { get; }

        public abstract List<DeploymentStep> GetDeploymentSteps();

        public abstract List<DeploymentStep> GetRetractSteps();
    }
}
