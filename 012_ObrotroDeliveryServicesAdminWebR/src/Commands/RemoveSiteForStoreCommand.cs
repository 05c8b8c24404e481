/*
 * Describes a call to Remove-DSWebReceiverForStore for the given store site. Unlike the commands
 * that send VirtualPath, it sends the path under the name StoreVirtualPath. SetResult ignores the
 * results.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    public class RemoveSiteForStoreCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public RemoveSiteForStoreCommand(IISSiteDetails siteDetails)
        {
            Parameters.Add("SiteId", siteDetails.Id);
            Parameters.Add("StoreVirtualPath", siteDetails.VirtualPath);
        }

        public void SetResult(Collection<PSObject> results)
        {
           //Nothing to do here
        }

        public string CommandText { get { return "Remove-DSWebReceiverForStore"; } }
    }
}
