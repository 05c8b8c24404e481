/*
 * Builds an Update-DSAppShortcutGatewaysUrl request from a full site summary. Only the IIS site id
 * and virtual path are used, sent as StoreSiteId and StoreVirtualPath, so the summary's
 * IISSiteDetails must be set. SetResult ignores results.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    public class UpdateAppShortcutsGatewayUrlsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateAppShortcutsGatewayUrlsCommand(WebReceiverSiteSummary webReceiverSiteSummary)
        {
            Parameters.Add("StoreSiteId", webReceiverSiteSummary.IISSiteDetails.Id);
            Parameters.Add("StoreVirtualPath", webReceiverSiteSummary.IISSiteDetails.VirtualPath);
        }

        public string CommandText { get { return "Update-DSAppShortcutGatewaysUrl"; } }

        public void SetResult(Collection<PSObject> results)
        {
            //No need to set result
        }
    }
}
