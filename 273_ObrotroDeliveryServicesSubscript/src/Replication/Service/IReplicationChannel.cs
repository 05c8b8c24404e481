// The replication channel that ReplicatedSubscriptionManager opens to its peers: the replication contract as a client channel.
using System.ServiceModel;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Replication.Service
{
    public interface IReplicationChannel : IReplicationService, IClientChannel
    {
    }
}
