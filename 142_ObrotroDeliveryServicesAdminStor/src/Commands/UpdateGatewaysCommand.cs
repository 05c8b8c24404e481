/*
 * Builds the "Update-DSStoreGateways" command, sending a store's site id, virtual path and gateway
 * list, and ignores the command's output.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class UpdateGatewaysCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public UpdateGatewaysCommand(IISSiteDetails iisSiteDetails, IEnumerable<Gateway> gateways)
        {
            BuildParameters(iisSiteDetails, gateways);
        }

        /// <summary>
        /// ToArray enumerates gateways once, during construction, so later changes to the source
        /// sequence are not seen; an empty sequence sends an empty array and a null one throws
        /// ArgumentNullException.
        /// </summary>
        private void BuildParameters(IISSiteDetails storeSiteDetails, IEnumerable<Gateway> gateways)
        {
            Parameters.Add("StoreServiceSiteId", storeSiteDetails.Id);
            Parameters.Add("StoreServiceVirtualPath", storeSiteDetails.VirtualPath);
            Parameters.Add("Gateways", gateways.ToArray());
        }

        public string CommandText
        {
            get
            {
                return "Update-DSStoreGateways";
            }
        }

        /// <summary>
        /// Nothing from results is kept.
        /// </summary>
        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
