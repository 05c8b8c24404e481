/*
 * Sets up the Disable-DSPnaSupport call for one store, addressed by IIS site id and virtual path,
 * and discards its output.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    public class DisablePnaSupportCommand : PowerShellCommandBase, IPowerShellCommand
    {
        #region Instance methods

        public DisablePnaSupportCommand(IISSiteDetails storeSiteDetails)
        {
            // This command sends the lowercase names siteId and virtualPath, unlike the
            // capitalised names used by several sibling commands.
            Parameters.Add("siteId", storeSiteDetails.Id);
            Parameters.Add("virtualPath", storeSiteDetails.VirtualPath);
        }

        public string CommandText
        {
            get { return "Disable-DSPnaSupport"; }
        }

        public void SetResult(System.Collections.ObjectModel.Collection<System.Management.Automation.PSObject> results)
        {
        }

        #endregion
    }
}
