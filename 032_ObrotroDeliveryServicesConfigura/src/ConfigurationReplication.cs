namespace Obrotro.DeliveryServices.ConfigurationReplication.Installer
{
    /// <summary>
    /// Defines the nouns used in this Configuration Replication Installer
    /// </summary>
    public static class ConfigurationReplication
    {
        /// <summary>
        /// The Configuration Replication Noun
        /// </summary>
        public const string ConfigurationReplicationNoun = "DSConfigurationReplication";

        /// <summary>
        /// The Configuration Replication State Noun
        /// </summary>
        public const string ConfigurationReplicationStateNoun = "DSConfigurationReplicationState";

        /// <summary>
        /// Noun used for removing server from its cluster
        /// </summary>
        public const string ConfigurationReplicationRemoveServerNoun = "DSConfigurationReplicationServerFromCluster";

        /// <summary>
        /// Noun used for version information
        /// </summary>
        public const string ConfigurationReplicationVersionNoun = "DSConfigurationReplicationVersion";

        /// <summary>
        /// Noun used for triggering a manual replication
        /// </summary>
        public const string ConfigurationReplicationClusterUpdateNoun = "DSConfigurationReplicationClusterUpdate";

        /// <summary>
        /// Noun used for triggering a manual replication
        /// </summary>
        public const string ConfigurationReplicationLocalUpdateNoun = "DSConfigurationReplicationLocalUpdate";

        /// <summary>
        /// Noun used for clearing the cluster's member cache
        /// </summary>
        public const string ConfigurationReplicationClusterMemberCacheNoun = "DSConfigurationReplicationClusterMemberCache";
    }
}
