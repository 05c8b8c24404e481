/*
 * Wraps Remove-DSWebReceiver, passing the site id and virtual path of the site to remove. The
 * cmdlet's output is ignored.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    public class RemoveSiteCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public RemoveSiteCommand(IISSiteDetails receiverSiteDetails)
        {
            this.BuildParameters(receiverSiteDetails);
        }

        private void BuildParameters(IISSiteDetails receiverSiteDetails)
        {
            // The receiver site is named only by its IIS id and virtual path. A null
            // IISSiteDetails throws here during construction.
            this.Parameters.Add("SiteId", receiverSiteDetails.Id);
            this.Parameters.Add("VirtualPath", receiverSiteDetails.VirtualPath);
        }
        
        public string CommandText
        {
            get { return "Remove-DSWebReceiver"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
