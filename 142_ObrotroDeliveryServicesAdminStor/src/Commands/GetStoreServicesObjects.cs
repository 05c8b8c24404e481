/*
 * Wraps the Get-STFStoreServices cmdlet, which runs with no parameters, and gathers every object
 * it returns into StoreModels.
 */
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.StoreFront.Model.Store;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class GetStoreServicesObjects : PowerShellCommandBase, IPowerShellCommand
    {
        public GetStoreServicesObjects()
        {
            StoreModels = new List<StoreService>();
        }

        public string CommandText
        {
            get
            {
                return "Get-STFStoreServices";
            }
        }

        public List<StoreService> StoreModels
        {
            get;
            private set;
        }

        public void SetResult(Collection<PSObject> results)
        {
            if (!PowerShellObjectUtils.HasResult(results))
            {
                return;
            }

            // Every BaseObject is cast to StoreService and throws InvalidCastException on any
            // other type. Items are appended, so repeated SetResult calls keep earlier entries;
            // with no result the list stays empty on a new instance.
            foreach (var result in results)
            {
                this.StoreModels.Add((StoreService)result.BaseObject);
            }
        }
    }
}
