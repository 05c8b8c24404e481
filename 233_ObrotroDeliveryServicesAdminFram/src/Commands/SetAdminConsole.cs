/*
 * Wraps two cmdlets that write admin console settings. Each constructor stores its value in
 * Parameters under a fixed key, and SetResult ignores any output.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Framework.PowerShell.Commands
{
    [Localizable(false)]
    public class SetAdminConsoleIsEnabledCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public SetAdminConsoleIsEnabledCommand(bool isEnabled)
        {
            BuildParameters(isEnabled);
        }

        private void BuildParameters(bool isEnabled)
        {
            // The flag goes in as a bool under the key "isEnabled".
            Parameters.Add("isEnabled", isEnabled);
        }

        #region IPowerShellCommand Members
        public string CommandText
        {
            get { return "Set-DSAdminConsoleIsEnabled"; }
        }

        public void SetResult(Collection<PSObject> results) {}

        #endregion
    }

    [Localizable(false)]
    public class SetAdminConsoleOperationModeCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public SetAdminConsoleOperationModeCommand(OperationMode mode)
        {
            BuildParameters(mode);
        }

        private void BuildParameters(OperationMode mode)
        {
            // The mode is sent as its name string. GetAdminConsoleOperationModeCommand reads that
            // same form back with Enum.Parse, so a value set here parses again on read.
            Parameters.Add("mode", mode.ToString());
        }

        #region IPowerShellCommand Members
        public string CommandText
        {
            get { return "Set-DSAdminConsoleOperationMode"; }
        }

        public void SetResult(Collection<PSObject> results) {}

        #endregion
    }
}
