// The new deployment step of the first-time configuration: makes this server the first member of a new server
// group, at the base address entered, on the IIS web site chosen.
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;

namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.Common.DeploymentSteps
{
    public class NewClusterDeployment
    {
        private readonly string hostBaseUrl;
        private readonly long iisSiteId;

        public NewClusterDeployment(string hostBaseUrl, long iisSiteId)
        {
            this.hostBaseUrl = hostBaseUrl;
            this.iisSiteId = iisSiteId;
        }

        public void Deploy()
        {
            var localServer = IoC.Resolve<IUtilitiesBL>().LocalServer;
            IoC.Resolve<IClusterConfigurationBL>().SetNewClusterEnvironment(this.hostBaseUrl, localServer, this.iisSiteId);
        }
    }
}
