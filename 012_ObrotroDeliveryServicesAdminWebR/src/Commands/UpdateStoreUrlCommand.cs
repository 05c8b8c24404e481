/*
 * Wraps Update-DSWebReceiverStoreUrl, sending the site id, virtual path and new store URL. The
 * cmdlet's output is ignored.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    public class UpdateStoreUrlCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateStoreUrlCommand(IISSiteDetails receiverSiteDetails, string storeUrl)
        {
            this.BuildParameters(receiverSiteDetails, storeUrl);
        }

        private void BuildParameters(IISSiteDetails receiverSiteDetails, string storeUrl)
        {
            this.Parameters.Add("SiteId", receiverSiteDetails.Id);
            this.Parameters.Add("VirtualPath", receiverSiteDetails.VirtualPath);
            // storeUrl is forwarded as given, with no validation or normalisation, so an empty or
            // null value reaches the cmdlet unchanged.
            this.Parameters.Add("StoreUrl", storeUrl);
        }
        
        public string CommandText
        {
            get { return "Update-DSWebReceiverStoreUrl"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
