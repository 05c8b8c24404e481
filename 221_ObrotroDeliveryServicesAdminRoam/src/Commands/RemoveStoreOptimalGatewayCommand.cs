/*
 * Builds a Remove-DSStoreOptimalGateway call for one gateway of one store, giving the site id,
 * virtual path and GatewayId. It shares its cmdlet with RemoveAllStoreOptimalGatewayCommand, which
 * leaves GatewayId out.
 */
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Commands
{
    [Localizable(false)]
    public class RemoveStoreOptimalGatewayCommand : PowerShellCommandNoResultBase
    {
        public RemoveStoreOptimalGatewayCommand(long siteId, string virtualPath, string gatewayId)
        {
            CommandText = "Remove-DSStoreOptimalGateway";
            Parameters.Add("SiteId", siteId);
            Parameters.Add("VirtualPath", virtualPath);
            Parameters.Add("GatewayId", gatewayId);
        }
    }
}
