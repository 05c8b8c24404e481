/*
 * Builds a Remove-DSStoreOptimalGateway call that passes only the store's site id and virtual
 * path. Unlike RemoveStoreOptimalGatewayCommand, it sends no GatewayId, and no result is read
 * back.
 */
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Commands
{
    [Localizable(false)]
    public class RemoveAllStoreOptimalGatewayCommand : PowerShellCommandNoResultBase
    {
        public RemoveAllStoreOptimalGatewayCommand(long siteId, string virtualPath)
        {
            CommandText = "Remove-DSStoreOptimalGateway";
            Parameters.Add("SiteId", siteId);
            Parameters.Add("VirtualPath", virtualPath);
        }
    }
}
