/*
 * Builds a Set-DSAppShortcutsTrustedUrls request for one IIS site. It passes the site id, the
 * virtual path, the trusted URL list and the toAppend flag as parameters, and SetResult ignores
 * any results.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands
{
    public class SetAppShortcutsTrustedUrlsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public SetAppShortcutsTrustedUrlsCommand(IISSiteDetails iisSiteDetails, List<string> trustedUrls, bool toAppend)
        {
            Parameters.Add("SiteId", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
            Parameters.Add("TrustedUrls", trustedUrls);
            // toAppend travels as a plain boolean, and the constructor neither checks nor alters
            // the URL list.
            Parameters.Add("ToAppend", toAppend);
        }

        public string CommandText { get { return "Set-DSAppShortcutsTrustedUrls"; } }

        public void SetResult(Collection<PSObject> results)
        {
            //No need to set result
        }
    }
}
