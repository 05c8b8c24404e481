/*
 * Runs Get-DSIsRalveVanSideBySideDeployment and parses the "IsRalveVanSideBySideDeployment" member
 * of the first result as a string into a bool.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Framework.PowerShell.Commands
{
    [Localizable(false)]
    public class GetIsRalveVanSideBySideDeploymentCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public bool IsRalveVanSideBySideDeployment { get; private set; }

        #region IPowerShellCommand Members
        public string CommandText
        {
            get { return "Get-DSIsRalveVanSideBySideDeployment"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            // Defaults to false, unlike the admin console enabled flag, which defaults to true. An
            // empty or unparseable value such as "yes" therefore reads as false here.
            bool isRalveVanSideBySideDeployment = false;
            string isRalveVanSideBySideDeploymentValue = PowerShellObjectUtils.GetStringMemberValue(results[0], "IsRalveVanSideBySideDeployment");

            bool res;
            if (!string.IsNullOrEmpty(isRalveVanSideBySideDeploymentValue) && bool.TryParse(isRalveVanSideBySideDeploymentValue, out res))
            {
                isRalveVanSideBySideDeployment = res;
            }

            IsRalveVanSideBySideDeployment = isRalveVanSideBySideDeployment;
        } 
        #endregion
    }
}
