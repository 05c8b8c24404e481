using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    /// <summary>
    /// A file which is replicated to cluster members
    /// </summary>
    public class ReplicationFileInfo
    {
        /// <summary>
        /// The date and time the file was last modified
        /// </summary>
        public DateTime LastModified { get; set; }

        /// <summary>
        /// The name of the file
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// The content of the file
        /// </summary>
        public byte[] FileData { get; set; }

        /// <summary>
        /// The size of the file
        /// </summary>
        public long FileSize { get; set; }
    }

    /// <summary>
    /// List of replicated files
    /// </summary>
    public class ReplicationFileInfos : List<ReplicationFileInfo>
    {
        /// <summary>
        /// The directory the files are deployed to
        /// </summary>
        public string DeployDirectory { get; set; }
    }
}
