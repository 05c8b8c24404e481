/*
 * Asks the "Get-DSDefaultIISSiteUrl" command for a site's default URL and keeps it in Url.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    public class GetDefaultIisSiteUrlCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public GetDefaultIisSiteUrlCommand(IISSiteDetails siteDetails)
        {
            Parameters.Add("SiteId", siteDetails.Id);
        }

        public string CommandText
        {
            get
            {
                return "Get-DSDefaultIISSiteUrl";
            }
        }

        /// <summary>
        /// Only the first result object's "Url" member is read; when HasResult reports nothing, Url
        /// keeps its previous value, which is null if it was never set.
        /// </summary>
        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            Url = PowerShellObjectUtils.GetStringMemberValue(results[0], "Url");
        }

        /// <summary>
        /// Meaningful only after the command has run and SetResult has been called with its output.
        /// </summary>
        public string Url { get; set; }
    }
}
