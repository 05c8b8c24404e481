/*
 * Builds the "Set-DSDefaultPnaStore" command from a site id and a configuration URL, and ignores
 * its output.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    public class SetDefaultPnaStoreCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public SetDefaultPnaStoreCommand(long siteId, string pnaConfigUrl)
        {
            // Keys are lower camel case here, unlike "SiteId" elsewhere, and the site id arrives
            // as a plain long rather than through IISSiteDetails.
            Parameters.Add("siteId", siteId);
            Parameters.Add("pnaConfigUrl", pnaConfigUrl);
        }

        public string CommandText
        {
            get
            {
                return "Set-DSDefaultPnaStore";
            }
        }
        
        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
