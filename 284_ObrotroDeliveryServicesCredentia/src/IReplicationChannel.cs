using System.ServiceModel;

namespace Obrotro.DeliveryServices.CredentialWallet.InMemory.Contract
{
    /// <summary>
    /// The peer channel a node sends its replication calls on.
    /// </summary>
    public interface IReplicationChannel : IReplicationService, IClientChannel
    {
    }

    /// <summary>
    /// A wallet node on the mesh: it answers the replication calls (it is the channel's callback
    /// instance) and receives the channel's notifications.
    /// </summary>
    public interface IReplicationNode : IReplicationService, IReplicationNotification
    {
    }
}
