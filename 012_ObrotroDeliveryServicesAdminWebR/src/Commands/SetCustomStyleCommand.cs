/*
 * Sends a site's custom branding to Set-DSSiteStyle. The constructor delegates to BuildParameters,
 * which copies the site id, the virtual path and five StyleInfo values into Parameters. SetResult
 * ignores results.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    public class SetCustomStyleCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public SetCustomStyleCommand(IISSiteDetails receiverSiteDetails, StyleInfo customStyle)
        {
            BuildParameters(receiverSiteDetails, customStyle);
        }

        private void BuildParameters(IISSiteDetails receiverSiteDetails, StyleInfo customStyle)
        {
            Parameters.Add("SiteId", receiverSiteDetails.Id);
            Parameters.Add("VirtualPath", receiverSiteDetails.VirtualPath);
            // Each style value is passed exactly as StyleInfo holds it, and no path or colour
            // format is checked or converted here.
            Parameters.Add("HeaderLogoPath", customStyle.HeaderLogoPath);
            Parameters.Add("LogonLogoPath", customStyle.LogonLogoPath);
            Parameters.Add("HeaderBackgroundColor", customStyle.HeaderBackgroundColor);
            Parameters.Add("HeaderForegroundColor", customStyle.HeaderForegroundColor);
            Parameters.Add("LinkColor", customStyle.LinkColor);
        }

        public string CommandText { get { return "Set-DSSiteStyle"; } }

        public void SetResult(Collection<PSObject> results)
        {
            //This command does not return a result.
        }
    }
}
