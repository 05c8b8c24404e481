/*
 * Holds per-store persistent dictionary settings, keyed by string name.
 */
namespace Obrotro.DeliveryServices.SubscriptionsStore.Configuration.Model
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;

    public class SubscriptionStoresSettings
    {
        /// <summary>
        /// This is settable, so it stays null unless its creator assigns it.
        /// </summary>
        public IDictionary<string, PersistentDictionarySettings> DictionarySettings
        {
            get;
            set;
        }
    }
}
