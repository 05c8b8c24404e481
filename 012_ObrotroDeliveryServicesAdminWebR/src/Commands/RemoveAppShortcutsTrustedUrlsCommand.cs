/*
 * Packages a request to Remove-DSAppShortcutsTrustedUrls for one IIS site. The constructor fills
 * the inherited Parameters with the site id, the virtual path and the list of URLs to drop.
 * CommandText names the cmdlet, and SetResult discards any results it is given.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    public class RemoveAppShortcutsTrustedUrlsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public RemoveAppShortcutsTrustedUrlsCommand(IISSiteDetails iisSiteDetails, List<string> trustedUrlsToRemove)
        {
            Parameters.Add("SiteId", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
            Parameters.Add("TrustedUrlsToRemove", trustedUrlsToRemove);
        }

        public string CommandText { get { return "Remove-DSAppShortcutsTrustedUrls"; } }

        public void SetResult(Collection<PSObject> results)
        {
            //No need to set result
        }
    }
}
