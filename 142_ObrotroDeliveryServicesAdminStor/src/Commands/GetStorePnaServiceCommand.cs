/*
 * Wraps the Get-STFStorePna cmdlet as a command object: the constructor puts the required
 * StoreService into Parameters under the name StoreService, CommandText names the cmdlet, and
 * SetResult reads back its output.
 */
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.Model.Store.Summary;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class GetStorePnaServiceCommand : PowerShellCommandBase, IPowerShellCommand
    {
        public GetStorePnaServiceCommand(StoreService storeService)
        {
            if (storeService == null)
            {
                throw new ArgumentNullException("storeService");
            }

            Parameters.Add("StoreService", storeService);
        }

        public string CommandText
        {
            get
            {
                return "Get-STFStorePna";
            }
        }

        public StorePnaSummary StorePnaSummary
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

            // Only the first result is kept, and its BaseObject must be a StorePnaSummary or the
            // cast throws InvalidCastException; with no result the property keeps its prior value,
            // which is null on a new instance.
            StorePnaSummary = (StorePnaSummary)results[0].BaseObject;
        }
    }
}
