/*
 * Builds a no-result command that calls Remove-DSStoreFromGlobalServicesAndAccounts for one store,
 * which it identifies by its IIS site ID and virtual path together.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class RemoveStoreFromServicesAndAccountsCommand : PowerShellCommandNoResultBase
    {
        public RemoveStoreFromServicesAndAccountsCommand(IISSiteDetails siteDetails)
        {
            CommandText = "Remove-DSStoreFromGlobalServicesAndAccounts";
            Parameters.Add("StoreSiteId", siteDetails.Id);
            Parameters.Add("StoreVirtualPath", siteDetails.VirtualPath);
        }
    }
}
