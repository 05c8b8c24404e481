using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    /// <summary>
    /// Clears the custom style of one site, which then shows its default style again.
    /// </summary>
    public class ClearCustomStyleCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public ClearCustomStyleCommand(IISSiteDetails receiverSiteDetails)
        {
            Parameters.Add("SiteId", receiverSiteDetails.Id);
            Parameters.Add("VirtualPath", receiverSiteDetails.VirtualPath);
        }

        public string CommandText { get { return "Clear-DSSiteStyle"; } }

        public void SetResult(Collection<PSObject> results)
        {
            //This command does not return a result.
        }
    }
}
