/*
 * Builds a command for Update-DSMerchandisingServerUrls that targets a store by IIS site ID and
 * virtual path and sends the allowed hosts as its URL list. Like the certificate update commands,
 * it implements IPowerShellCommand itself, with a fixed CommandText and an empty SetResult.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class UpdateMerchandisingServersCommand : PowerShellCommandBase, IPowerShellCommand
    {

        public UpdateMerchandisingServersCommand(IISSiteDetails iisSiteDetails, IEnumerable<string> allowedHosts)
        {
            BuildParameters(iisSiteDetails, allowedHosts);
        }

        private void BuildParameters(IISSiteDetails iisSiteDetails, IEnumerable<string> allowedHosts)
        {
            Parameters.Add("SiteId", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
            // ToList builds a new list at construction, so a lazy host sequence is enumerated
            // once, here.
            Parameters.Add("MerchandisingServerUrls", allowedHosts.ToList());
        }

        public string CommandText
        {
            get { return "Update-DSMerchandisingServerUrls"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
