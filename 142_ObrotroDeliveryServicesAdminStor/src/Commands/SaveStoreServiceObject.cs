/*
 * Wraps the Save-STFService cmdlet and hands the given StoreService to it as the InputObject
 * parameter. The constructor refuses a null service with ArgumentNullException.
 */
using Obrotro.StoreFront.Model.Store;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class SaveStoreServiceObject : PowerShellCommandBase, IPowerShellCommand
    {
        public SaveStoreServiceObject(StoreService storeService)
        {
            if (storeService == null)
            {
                throw new ArgumentNullException("storeService");
            }

            this.Parameters.Add("InputObject", storeService);
        }

        public string CommandText
        {
            get
            {
                return "Save-STFService";
            }
        }

        /// <summary>
        /// The cmdlet's output is ignored, so this command exposes no result to read back.
        /// </summary>
        public void SetResult(Collection<PSObject> results)
        {
        }
    }
}
