/*
 * Builds the "Set-DSLockedDownStore" command for one store, passing its site id, virtual path and
 * the IsLockedDown flag.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class SetLockedDownStoreCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public SetLockedDownStoreCommand(IISSiteDetails storeSiteDetails, bool isLockedDown)
        {
            BuildParameters(storeSiteDetails, isLockedDown);
        }

        /// <summary>
        /// The flag is passed as given, so the same command both sets and clears the state: false
        /// sends IsLockedDown = false rather than leaving the key out.
        /// </summary>
        private void BuildParameters(IISSiteDetails storeSiteDetails, bool isLockedDown)
        {
            Parameters.Add("SiteId", storeSiteDetails.Id);
            Parameters.Add("VirtualPath", storeSiteDetails.VirtualPath);
            Parameters.Add("IsLockedDown", isLockedDown);
        }

        public string CommandText
        {
            get
            {
                return "Set-DSLockedDownStore";
            }
        }

        /// <summary>
        /// Output is discarded; callers get no confirmation value from this command object.
        /// </summary>
        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
