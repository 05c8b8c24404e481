/*
 * Describes a Clear-DSDefaultPnaStore call for one IIS site id, with no output read back.
 */
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    public class ClearDefaultPnaStoreCommand : PowerShellCommandBase, IPowerShellCommand
    {
        #region Instance methods

        public ClearDefaultPnaStoreCommand(long siteId)
        {
            Parameters.Add("siteId", siteId);
        }

        public string CommandText
        {
            get { return "Clear-DSDefaultPnaStore"; }
        }

        /// <summary>
        /// Left empty because the cmdlet's output is not used, but the interface still requires the
        /// method.
        /// </summary>
        public void SetResult(System.Collections.ObjectModel.Collection<System.Management.Automation.PSObject> results)
        {
        }

        #endregion
    }
}
