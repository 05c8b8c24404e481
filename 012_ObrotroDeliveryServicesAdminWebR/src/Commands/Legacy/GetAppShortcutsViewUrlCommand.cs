/*
 * Asks Get-DSAppShortcutsViewUrl for one site's view URL and keeps the AppShortcutsViewUrl string
 * from the first returned object.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell.Commands.Legacy
{
    public class GetAppShortcutsViewUrlCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public GetAppShortcutsViewUrlCommand(IISSiteDetails iisSiteDetails)
        {
            this.Parameters.Add("SiteId", iisSiteDetails.Id);
            this.Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
        }
        
        /// <summary>
        /// Null until SetResult reads a result. An empty result leaves whatever value it already
        /// held.
        /// </summary>
        public string AppShortcutsViewUrl {get; private set;}

        public string CommandText
        {
            get { return "Get-DSAppShortcutsViewUrl"; }
        }
        public void SetResult(Collection<PSObject> results)
        {
            if (!results.HasResult())
            {
                return;
            }

            // Only the first result object is consulted. Any further objects the cmdlet emits are
            // skipped.
            AppShortcutsViewUrl = results[0].GetStringValue("AppShortcutsViewUrl");
        }
    }
}
