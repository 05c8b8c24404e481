/*
 * Wraps Set-DSIsRalveVanSideBySideDeployment. The constructor stores the flag as a parameter, and
 * SetResult discards any output.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Framework.PowerShell.Commands
{
    [Localizable(false)]
    public class SetIsRalveVanSideBySideDeploymentCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public SetIsRalveVanSideBySideDeploymentCommand(bool isRalveVanSideBySideDeployment)
        {
            BuildParameters(isRalveVanSideBySideDeployment);
        }

        private void BuildParameters(bool isRalveVanSideBySideDeployment)
        {
            // Passed as a bool, not a string. The matching get command reads the member back as a
            // string and parses it with bool.TryParse.
            Parameters.Add("isRalveVanSideBySideDeployment", isRalveVanSideBySideDeployment);
        }

        #region IPowerShellCommand Members
        public string CommandText
        {
            get { return "Set-DSIsRalveVanSideBySideDeployment"; }
        }

        public void SetResult(Collection<PSObject> results) { } 
        #endregion
    }
}
