/*
 * Sets up the Enable-DSSubscriptions call for a store, naming it by IIS site id and virtual path.
 * The constructor fills the parameters through a helper, and the cmdlet's output is ignored.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class EnableSubscriptionsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        #region Constructors

        public EnableSubscriptionsCommand(IISSiteDetails storeSiteDetails)
        {
            BuildParameters(storeSiteDetails);
        }

        /// <summary>
        /// Called only from the constructor, so the site id and virtual path are added once per
        /// instance.
        /// </summary>
        private void BuildParameters(IISSiteDetails storeSiteDetails)
        {
            Parameters.Add("SiteId", storeSiteDetails.Id);
            Parameters.Add("VirtualPath", storeSiteDetails.VirtualPath);
        }

        #endregion

        #region PowerShellCommand methods

        public string CommandText
        {
            get { return "Enable-DSSubscriptions"; }
        }

        public void SetResult(System.Collections.ObjectModel.Collection<System.Management.Automation.PSObject> results)
        {
        }
        #endregion
    }
}
