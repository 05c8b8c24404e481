/*
 * Wraps two PowerShell cmdlets that read admin console settings, one for the enabled flag and one
 * for the operation mode. Each command gives its cmdlet name through CommandText. SetResult takes
 * the output collection and reads a named member of the first result object as a string into the
 * command's property. With no output, SetResult returns early and the property keeps its default:
 * false for the flag, the enum's default value for the mode.
 */
using System;
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;

using System.ComponentModel;
namespace Obrotro.DeliveryServices.Admin.Framework.PowerShell.Commands
{
    [Localizable(false)]
    public class GetAdminConsoleIsEnabledCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public bool AdminConsoleIsEnabled { get; private set; }

        #region IPowerShellCommand Members
        public string CommandText
        {
            get { return "Get-DSAdminConsoleIsEnabled"; }
        }  

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            // Starts at true, so an output whose member is empty or not parseable by bool.TryParse
            // still reports enabled. For example, "yes" yields true and "FALSE" yields false.
            bool enabled = true;
            string enabledValue = PowerShellObjectUtils.GetStringMemberValue(results[0], "AdminConsoleIsEnabled");

            bool res;
            if (!string.IsNullOrEmpty(enabledValue) && bool.TryParse(enabledValue, out res))
            {
                enabled = res;
            }

            AdminConsoleIsEnabled = enabled;
        } 
        #endregion
    }

    [Localizable(false)]
    public class GetAdminConsoleOperationModeCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public OperationMode AdminConsoleOperationMode { get; private set; }

        #region IPowerShellCommand Members
        public string CommandText
        {
            get { return "Get-DSAdminConsoleOperationMode"; }
        }       

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            string operationModeValue = PowerShellObjectUtils.GetStringMemberValue(results[0], "AdminConsoleOperationMode");
            if (string.IsNullOrEmpty(operationModeValue))
            {
                AdminConsoleOperationMode = OperationMode.Unspecified;
            }
            else
            {
                // IsDefined with a string only matches exact, case-sensitive member names. A
                // differently cased name or a numeric string therefore throws instead of parsing.
                if (Enum.IsDefined(typeof(OperationMode), operationModeValue))
                {
                    AdminConsoleOperationMode = (OperationMode)Enum.Parse(typeof(OperationMode), operationModeValue);
                }
                else
                {
                    throw new ArgumentOutOfRangeException("AdminConsoleOperationMode");
                }
            }
        } 
        #endregion
    }
}
