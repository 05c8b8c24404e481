using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.Models;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.PoSh
{
    /// <summary>
    /// Reads the stores of this server through the StoreFront cmdlets (Get-STFStoreService) and
    /// assigns them to, or removes them from, their cloud customers in their configuration.
    /// </summary>
    public static class LocalStoreAssignmentUpdater
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Each store's ETag is the one its cloud customer settings last saved.
        /// </summary>
        public static List<ActualStore> GetCurrentStores()
        {
            using (var powerShell = PowerShell.Create())
            {
                return powerShell.AddCommand("Get-STFStoreService").Invoke()
                    .Select(result => result.BaseObject).OfType<StoreService>()
                    .Select(store => new ActualStore(store) { ETag = CloudCustomer(store).Etag })
                    .ToList();
            }
        }

        /// <summary>
        /// Names the customer and clears the ETag, so the update that follows writes the rest.
        /// </summary>
        public static void AssignStores(IEnumerable<Tuple<ActualStore, DesiredStore>> stores)
        {
            foreach (var pair in stores)
            {
                Tracer.WriteVerbose("Assigning Store:{0} to customer:{1}", pair.Item1.StoreNumber, pair.Item2.Customer);
                var customer = CloudCustomer(pair.Item1.Store);
                customer.ObrotroCloudCustomerId = pair.Item2.Customer;
                customer.Etag = null;
                Save(pair.Item1, null);
            }
        }

        /// <summary>
        /// Removes the customer and the store's farms.
        /// </summary>
        public static void UnassignStores(IEnumerable<ActualStore> stores)
        {
            foreach (var store in stores)
            {
                Tracer.WriteVerbose("Unassigning Store:{0} from customer:{1}", store.StoreNumber, store.Customer);
                var customer = CloudCustomer(store.Store);
                customer.ObrotroCloudCustomerId = null;
                customer.Etag = null;
                store.Store.FarmsConfiguration.Farms.Clear();
                Save(store, null);
            }
        }

        internal static ICloudCustomer CloudCustomer(StoreService store)
        {
            return store.StoreSettings.GetStoreSettingSetting<ICloudCustomer>();
        }

        internal static void Save(ActualStore store, string eTag)
        {
            store.Store.Save();
            store.Refresh();
            store.ETag = eTag;
        }
    }
}
