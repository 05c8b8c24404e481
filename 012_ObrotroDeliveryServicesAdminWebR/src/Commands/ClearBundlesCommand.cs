/*
 * Builds the request for the Clear-DSBundles cmdlet against one IIS site. The constructor hands
 * the site to BuildParameters, which adds the site id and virtual path to the inherited Parameters
 * collection. CommandText names the cmdlet, and SetResult ignores whatever results it receives.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    public class ClearBundlesCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public ClearBundlesCommand(IISSiteDetails receiverSiteDetails)
        {
            BuildParameters(receiverSiteDetails);
        }

        private void BuildParameters(IISSiteDetails receiverSiteDetails)
        {
            Parameters.Add("SiteId", receiverSiteDetails.Id);
            Parameters.Add("VirtualPath", receiverSiteDetails.VirtualPath);
        }

        public string CommandText { get { return "Clear-DSBundles"; } }

        public void SetResult(Collection<PSObject> results)
        {
            //No need for a result, simple method that returns nothing
        }
    }
}
