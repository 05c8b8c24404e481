using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    /// <summary>
    /// Key value pairs contains a hashtable of the web.config framework properties
    /// </summary>
    public class FrameworkLevelProperties
    {
        /// <summary>
        /// The properties, replicated folders and site list all start empty.
        /// </summary>
        public FrameworkLevelProperties()
        {
            Properties = new Dictionary<string, string>();
            ReplicationFolders = new ReplicatedFolders();
            FrameworkSites = new FrameworkSites();
        }

        /// <summary>
        /// Any framework level properties that are stored in Configuration.json
        /// </summary>
        public Dictionary<string, string> Properties { get; set; }

        /// <summary>
        /// List of common replicated folders.
        /// </summary>
        /// 
        public ReplicatedFolders ReplicationFolders { get; set; }

        /// <summary>
        /// A list of sites which are hosted by this server
        /// </summary>
        public FrameworkSites FrameworkSites { get; set; }
    }
}
