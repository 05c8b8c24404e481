/*
 * Holds the settings of an in-memory credential wallet: whether writes are replicated, the
 * replication factory name, the delay before replication starts, the synchronisation period, and
 * an endpoint and resolver. Clone copies the value settings directly and copies Endpoint and
 * Resolver through their own Clone methods.
 */
namespace Obrotro.StoreFront.Model.WindowsServices.CredentialWallet
{
    using System;

    using IConfigObject = StoreFrontConfiguration.Interfaces.IConfigObject;

    public class InMemoryCredentialWallet : IConfigObject
    {
        public bool ReplicateOnWrite { get; set; }

        public string ReplicationFactoryName { get; set; }

        public TimeSpan DelayReplicationStartTime { get; set; }

        public TimeSpan SynchronisationPeriod { get; set; }

        public Common.Endpoint Endpoint { get; set; }

        public Common.Resolver Resolver { get; set; }
        
        /// <summary>
        /// Endpoint and Resolver must both be set before calling this, because their Clone methods
        /// are called on them; a null in either throws NullReferenceException.
        /// </summary>
        public InMemoryCredentialWallet Clone()
        {
            var clone = new InMemoryCredentialWallet
            {
                Endpoint = Endpoint.Clone(),
                Resolver = Resolver.Clone(),
                ReplicateOnWrite = this.ReplicateOnWrite,
                ReplicationFactoryName = this.ReplicationFactoryName,
                DelayReplicationStartTime = this.DelayReplicationStartTime,
                SynchronisationPeriod = this.SynchronisationPeriod
            };

            return clone;
        }
    }
}
