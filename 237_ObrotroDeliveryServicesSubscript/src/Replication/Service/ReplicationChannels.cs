using System.ServiceModel;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication.Service
{
    /// <summary>
    /// The peer channel ReplicatedSettingsManager opens to the server group's other synchronisers.
    /// </summary>
    public interface ISyncReplicationChannel : ISyncReplicationService, IClientChannel
    {
    }

    /// <summary>
    /// The peer channel ReplicatedNotificationManager sends and receives notifications on.
    /// </summary>
    public interface ISyncNotifyReplicationChannel : ISyncNotifyReplicationService, IClientChannel
    {
    }
}
