using System.Collections.Generic;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.PeerResolutionService.Configuration.Interfaces
{
    /// <summary>
    /// Settings of the peer resolution service.
    /// </summary>
    public interface IPeerResolverSettings
    {
        IReplicationSettings ReplicationSettings { get; }
    }

    /// <summary>
    /// Replication of registrations between the servers of a group.
    /// </summary>
    public interface IReplicationSettings
    {
        bool Replicate { get; }

        /// <summary>
        /// Where this server receives the other servers' replications.
        /// </summary>
        IEndpoint Listener { get; }

        /// <summary>
        /// The other servers' replication endpoints.
        /// </summary>
        IEnumerable<IClientEndpoint> Partners { get; }
    }
}
