/*
 * Gets a client for a configured cluster, used to reach that cluster's subscriptions synchroniser.
 */
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser
{
    public interface ISubscriptionsSynchroniserClientFactory
    {
        ISubscriptionsSynchronise GetSubscriptionsSynchroniserClient(Cluster cluster);
    }
}
