/*
 * Wraps a call to the Sync-DSOptimalGatewaysForFarms cmdlet. The constructor records the store's
 * IIS site id, its resources virtual path and the names of the farms to keep as named parameters.
 * SetResult discards any output the call returns.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

    [Localizable(false)]
    public class SyncOptimalGatewaysForFarmsCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public SyncOptimalGatewaysForFarmsCommand(long iisSiteId, string virtualPath, IEnumerable<string> farmsToKeep)
        {
            this.Parameters.Add("SiteId", iisSiteId);
            this.Parameters.Add("ResourcesVirtualPath", virtualPath);
            this.Parameters.Add("FarmsToKeep", farmsToKeep);
        }

        public string CommandText
        {
            get { return "Sync-DSOptimalGatewaysForFarms"; }
        }

        public void SetResult(Collection<PSObject> results)
        {
            // Doesn't return anything expect that it does not error.
        }
    }
}
