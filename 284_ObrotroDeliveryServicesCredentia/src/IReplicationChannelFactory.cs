/*
 * Factory that creates a replication channel for a given replication node.
 */
namespace Obrotro.DeliveryServices.CredentialWallet.InMemory.Contract
{
    public interface IReplicationChannelFactory
    {
        IReplicationChannel Create( IReplicationNode replicationNode );
    }
}
