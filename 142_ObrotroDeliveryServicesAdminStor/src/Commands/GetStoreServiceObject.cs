/*
 * Wraps the Get-STFStoreService cmdlet and collects every StoreService it returns into
 * StoreServices. Built from IISSiteDetails, it passes that site's Id and VirtualPath as the SiteId
 * and VirtualPath parameters; the parameterless form sends no parameters.
 */
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.StoreFront.Model.Store;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class GetStoreServiceObject : PowerShellCommandBase, IPowerShellCommand
    {
        /// <summary>
        /// Chaining to this() creates the StoreServices list before any parameter is added, so both
        /// constructors leave the list non-null.
        /// </summary>
        public GetStoreServiceObject(IISSiteDetails siteDetails) : this()
        {
            if (siteDetails == null)
            {
                throw new ArgumentNullException("siteDetails");
            }
            this.Parameters.Add("SiteId", siteDetails.Id);
            this.Parameters.Add("VirtualPath", siteDetails.VirtualPath);            
        }

        public GetStoreServiceObject()
        {
            StoreServices = new List<StoreService>();
        }
        
        public string CommandText
        {
            get
            {
                return "Get-STFStoreService";
            }
        }

        public List<StoreService> StoreServices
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

            // Results are appended, not replaced, so a second SetResult call on the same instance
            // adds to the earlier items. Each BaseObject must be a StoreService, or the cast
            // throws InvalidCastException.
            foreach (var result in results)
            {
                StoreServices.Add((StoreService)result.BaseObject);
            }
        }
    }
}
