/*
 * Supplies one install step that puts MsiFile into DeployFolder with HideArpEntry set, and one
 * retract step that uninstalls the same MsiFile.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Msi
{
    public class MsiFeatureDeployer : MsiFeatureDeployerBase
    {
        public override List<DeploymentStep> GetDeploymentSteps()
        {
            return new List<DeploymentStep>
            {
                new InstallMsiStep(MsiFile, DeployFolder)
                {
                    HideArpEntry = true
                }
            };
        }

        public override List<DeploymentStep> GetRetractSteps()
        {
            return new List<DeploymentStep>
            {
                new UninstallMsiStep(MsiFile)
            };
        }
    }  
}
