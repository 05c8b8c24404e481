/*
 * Queries Get-DSAppShortcutsTrustedUrls for one site, identified by site id and virtual path. The
 * TrustedUrls member of the first returned object is converted to strings and appended to
 * TrustedUrls.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands.Legacy
{
    public class GetAppShortcutsTrustedUrlsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public GetAppShortcutsTrustedUrlsCommand(IISSiteDetails iisSiteDetails)
        {
            // Created up front, and only assigned here, so callers get an empty list rather than
            // null when the cmdlet returns nothing.
            this.TrustedUrls = new List<string>();

            this.Parameters.Add("SiteId", iisSiteDetails.Id);
            this.Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
        }

        public List<string> TrustedUrls  { get; private set; }

        public string CommandText
        {
            get { return "Get-DSAppShortcutsTrustedUrls"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
            {
                return;
            }

            // Only results[0] is read; any later result objects are ignored.
            var urls = GetAppShortcutUrls(results[0].GetValues<object>("TrustedUrls"));
            this.TrustedUrls.AddRange(urls);
        }

        private static IEnumerable<string> GetAppShortcutUrls(IEnumerable<object> appShortcutUrls)
        {
            // Each value is turned into text with ToString, and ToList materialises the sequence
            // before AddRange copies it.
            return appShortcutUrls?.Select(url => url.ToString()).ToList();
        }
    }
}
