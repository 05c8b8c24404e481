/*
 * Maps the replication part of a persistent dictionary configuration: whether to replicate, chunk
 * size, start delay, sync period, a required endpoint and an optional resolver. The
 * ReplicationSettings property turns these into a cached ReplicationSettings object and corrects
 * the chunk size on the way. Set and Get copy values to and from a Replication model object and
 * pass the endpoint and resolver parts to their own elements.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Wcf.Configuration;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration
{
    public class ReplicationElement : ConfigurationElement, IConfigManagement
    {
        #region Constants/Statics
        // Define Declarative configuration section elements
        private const string DelayReplicationStartPropertyName = "delayStart";
        private const string PeriodicSyncPropertyName = "periodicSync";
        private const string ReplicatePropertyName = "replicate";
        private const string ChunkSizePropertyName = "chunkSize";
        private const string EndpointPropertyName = "endpoint";
        private const string ResolverElementName = "resolver";
        /// <summary>
        /// Serves both as the attribute default and as the fallback for non-positive chunk sizes in
        /// GetSafeChunkSize.
        /// </summary>
        private const int DefaultChunkSize = 100;
        #endregion
        /// <summary>
        /// Cache for the ReplicationSettings property, built on first read and never cleared.
        /// </summary>
        private ReplicationSettings replicationSettings;

        #region Configuration Properties

        [ConfigurationProperty(ReplicatePropertyName, IsRequired = false, DefaultValue = false)]
        public bool Replicate
        {
            get { return (bool)this[ReplicatePropertyName]; }
            set { this[ReplicatePropertyName] = value; }
        }

        [ConfigurationProperty(ChunkSizePropertyName, IsRequired = false, DefaultValue = DefaultChunkSize)]
        public int ChunkSize 
        {
            get { return (int) this[ChunkSizePropertyName]; }
            set { this[ChunkSizePropertyName] = value; }
        }

        /// <summary>
        /// Gets definition of amount of time to wait after startup before replication should begin.
        /// </summary>
        [ConfigurationProperty(DelayReplicationStartPropertyName, IsRequired = false, DefaultValue = "00:00:01")]
        public TimeSpan DelayReplicationStartTime
        {
            // With the default of one second, IsReplicationStartDelayed on the resulting settings
            // is true. Only a zero or negative value makes it false.
            get { return (TimeSpan) this[DelayReplicationStartPropertyName]; }
            set { this[DelayReplicationStartPropertyName] = value; }
        }

        /// <summary>
        /// Gets definition of amount of time to wait between replication operations.
        /// </summary>
        [ConfigurationProperty(PeriodicSyncPropertyName, IsRequired = false, DefaultValue = "00:30:00")]
        public TimeSpan SynchronisationPeriod
        {
            // Defaults to 30 minutes. A value of zero or less makes IsPeriodicallySynchronising
            // false on the resulting settings.
            get { return (TimeSpan)this[PeriodicSyncPropertyName]; }
            set { this[PeriodicSyncPropertyName] = value; }
        }

        /// <summary>
        /// The endpoint is required, and ReplicationSettings reads its Endpoint when building the
        /// settings.
        /// </summary>
        [ConfigurationProperty(EndpointPropertyName, IsRequired = true)]
        public EndpointElement EndpointSettings 
        { 
            get { return this[EndpointPropertyName] as EndpointElement; }
            set  { this[EndpointPropertyName] = value; }
        }

        [ConfigurationProperty(ResolverElementName, IsRequired = false)]
        public PeerResolverElement Resolver
        {
            get { return this[ResolverElementName] as PeerResolverElement; }
            set { this[ResolverElementName] = value; }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Assembles the replication settings.
        /// </summary>
        public ReplicationSettings ReplicationSettings
        {
            get
            {
                // The settings capture the values at first read. Later changes made through Set or
                // the property setters do not reach the cached object.
                return replicationSettings ?? (replicationSettings = new ReplicationSettings
                    {
                        Endpoint = EndpointSettings.Endpoint,
                        ChunkSize = GetSafeChunkSize(ChunkSize),
                        Replicate = Replicate,
                        DelayReplicationStart = DelayReplicationStartTime,
                        SynchronisationPeriod = SynchronisationPeriod,
                        ResolverSettings = Resolver.ResolverSettings
                    }
                );
            }
        }

        /// <summary>
        /// Returns the configured chunk size when it is positive, otherwise the default: 250 stays
        /// 250, while 0 or -5 become 100.
        /// </summary>
        private int GetSafeChunkSize(int configChunkSize)
        {
            if (configChunkSize > 0)
            {
                return configChunkSize;
            }
            return DefaultChunkSize;
        }
        #endregion

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }
            var replication = configurationObject as StoreFront.Model.WindowsServices.Common.Replication;
            if (replication == null)
            {
                throw new NullReferenceException("Replication");
            }
            Replicate = replication.Replicate;
            // The raw chunk size is stored here. A non-positive value is only replaced by the
            // default when ReplicationSettings is built.
            ChunkSize = replication.ChunkSize;
            DelayReplicationStartTime = replication.DelayStart;
            SynchronisationPeriod = replication.PeriodicSync;
            // Endpoint and resolver data are written into the existing child elements instead of
            // replacing them.
            EndpointSettings.Set(replication.Endpoint);
            Resolver.Set(replication.Resolver);
        }

        public IConfigObject Get()
        {
            // Returns the stored chunk size as it is, without the GetSafeChunkSize fallback, and
            // casts the endpoint and resolver results to their model types.
            return new StoreFront.Model.WindowsServices.Common.Replication
                {
                    Replicate = Replicate,
                    ChunkSize = ChunkSize,
                    DelayStart = DelayReplicationStartTime,
                    PeriodicSync = SynchronisationPeriod,
                    Endpoint = (StoreFront.Model.WindowsServices.Common.Endpoint)EndpointSettings.Get(),
                    Resolver = (StoreFront.Model.WindowsServices.Common.Resolver)Resolver.Get()
                };
        }
    }
}
