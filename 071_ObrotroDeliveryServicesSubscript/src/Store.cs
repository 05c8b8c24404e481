/*
 * Builds a plain settings object for one store by copying the name and enabled flag from its
 * configuration element when constructed.
 */
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model
{
    public class Store
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }

        public Store(SynchronisationStoreElement storeElement)
        {
            this.Name = storeElement.Name;
            this.Enabled = storeElement.Enabled;
        }
    }
}
