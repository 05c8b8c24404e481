/*
 * Runs Get-DSIsMultiTenantDeployment, reads the "IsMultiTenantDeployment" member of the first
 * result as a bool, and traces the value.
 */
using System.Collections.ObjectModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.Framework.PowerShell.Commands
{
    [Localizable(false)]
    public class GetIsMultiTenantDeploymentCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public bool IsMultiTenantDeployment { get; private set; }

        #region IPowerShellCommand Members
        public string CommandText
        {
            get { return "Get-DSIsMultiTenantDeployment"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }
            // Any exception from reading the member is caught and counted as not multi-tenant, so
            // a failed read gives false instead of propagating.
            try
            {
                IsMultiTenantDeployment = PowerShellObjectUtils.GetBoolMemberValue(results[0], "IsMultiTenantDeployment");
            }
            catch
            {
                IsMultiTenantDeployment = false;
            }

            // Reached only when output exists, because the early return above skips the trace.
            Logger.TraceInfo("Get-DSIsMultiTenantDeployment command returned: {0}", IsMultiTenantDeployment);
        }
        #endregion
    }
}
