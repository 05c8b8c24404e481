/*
 * Gets the replicated subscription manager for a store, by the store's name.
 */
using Obrotro.DeliveryServices.SubscriptionsStore.Replication;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser
{
    public interface ISubscriptionsManagerFactory
    {
        IReplicatedSubscriptionManager GetSubscriptionsManager(string storeName);
    }
}
