using System;

namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration
{
    /// <summary>
    /// Options for a default configuration for the Persistent Dictionary
    /// </summary>
    public class PersistentDictionarySettings
    {
        /// <summary>
        /// Gets or sets the file system path to the persistent dictionary database.
        /// </summary>
        public string Location {get; set; }

        /// <summary>
        /// PersistentDictionaryConfigSection never assigns this, so settings built from that
        /// section keep TimeSpan.Zero.
        /// </summary>
        public TimeSpan FlushInterval {get; set; }

        /// <summary>
        /// Gets or sets the Replication Settings for the dictionary.
        /// </summary>
        public ReplicationSettings ReplicationSettings { get; set; }
    }

    /// <summary>
    /// Definition of user-editable Replication element content.
    /// </summary>
    public class ReplicationSettings
    {
        /// <summary>
        /// Indicates whether this instance should attempt to replicate.
        /// </summary>
        public bool Replicate { get; set; }

        /// <summary>
        /// Indicates how much data will be sent from each peer
        /// when replicating data.
        /// </summary>
        public int ChunkSize { get; set; }

        /// <summary>
        /// Indicates whether replication start has been delayed.
        /// </summary>
        public bool IsReplicationStartDelayed
        {
            // Zero or negative means no delay. ReplicationElement's default of "00:00:01" counts
            // as delayed.
            get { return DelayReplicationStart > TimeSpan.Zero; }
        }

        /// <summary>
        /// Indicates whether replication will be repeated periodically.
        /// </summary>
        public bool IsPeriodicallySynchronising
        {
            // Zero or negative disables periodic sync. The default "00:30:00" from
            // ReplicationElement means a sync every thirty minutes.
            get { return SynchronisationPeriod > TimeSpan.Zero; }
        }

        /// <summary>
        /// Gets or sets the <see cref="TimeSpan"/> that will elapse before initial replication between peers begins.
        /// </summary>
        public TimeSpan DelayReplicationStart { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="TimeSpan"/> between periodic synchronisations with peers.
        /// </summary>
        public TimeSpan SynchronisationPeriod { get; set; }

        /// <summary>
        /// Gets or sets the endpoint of the peer managed by this instance.
        /// </summary>
        public Obrotro.DeliveryServices.Wcf.Configuration.Interfaces.IEndpoint Endpoint { get; set; }

        /// <summary>
        /// Gets or sets the settings for peer resolution.
        /// </summary>
        public Obrotro.DeliveryServices.Wcf.Configuration.Interfaces.IResolverSettings ResolverSettings { get; set; }
    }
}
