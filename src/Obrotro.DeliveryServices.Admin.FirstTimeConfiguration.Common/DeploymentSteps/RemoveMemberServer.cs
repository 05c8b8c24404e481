// The remove member step of the server group node (154): takes a member server out of this server's group.
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.Common.DeploymentSteps
{
    public class RemoveMemberServer
    {
        private readonly string serverHostname;

        public RemoveMemberServer(string serverHostname)
        {
            this.serverHostname = serverHostname;
        }

        public void Deploy()
        {
            IoC.Resolve<IClusterConfigurationBL>().RemoveClusterMember(this.serverHostname);
        }
    }
}
