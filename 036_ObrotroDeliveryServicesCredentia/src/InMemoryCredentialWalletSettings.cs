/*
 * Carries the wallet's replication options and derives flags from them. Replicate is true when
 * ReplicateOnWrite is set or the synchronisation period is positive. For example, ReplicateOnWrite
 * false with a 30-minute period still gives Replicate true. A zero or negative TimeSpan turns off
 * both the start delay and periodic synchronisation.
 */
namespace Obrotro.DeliveryServices.CredentialWallet.InMemory.Configuration
{
    using System;

    public class InMemoryCredentialWalletSettings
    {
        public bool Replicate
        {
            get
            {
                return ReplicateOnWrite || IsPeriodicallySynchronising;
            }
        }

        public bool ReplicateOnWrite { get; set; }

        public string ReplicationFactoryName { get; set; }

        public bool IsReplicationStartDelayed 
        {
            get
            {
                return DelayReplicationStart > TimeSpan.Zero;
            }
        }

        public bool IsPeriodicallySynchronising
        {
            get
            {
                return SynchronisationPeriod > TimeSpan.Zero;
            }
        }

        public TimeSpan DelayReplicationStart { get; set; }

        public TimeSpan SynchronisationPeriod { get; set; }

        public Wcf.Configuration.Interfaces.IEndpoint Endpoint { get; set; }

        public Wcf.Configuration.Interfaces.IResolverSettings ResolverSettings {get;set;}
    }
}
