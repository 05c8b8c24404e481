using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    /// <summary>
    /// List of folders which should be replicated to cluster members
    /// </summary>
    public class ReplicatedFolders : List<ReplicatedFolder>
    {
        /// <summary>
        /// GetReplicaFolder(string): gets a ReplicaFolder instance of the matching folderName
        /// </summary>
        public ReplicatedFolder GetFolder(string folderName)
        {
            // Names are compared case-insensitively by lower-casing both sides. The first match
            // wins, and null comes back when there is none.
            var folder = this.Where<ReplicatedFolder>(fldrs => fldrs.Name.ToLower() == folderName.ToLower()).FirstOrDefault<ReplicatedFolder>();
            return folder;
        }

        /// <summary>
        /// Uses the same case-insensitive match as GetFolder; a folder with a null Name throws.
        /// </summary>
        public bool ContainsFolder(string folderName)
        {
            var folder = this.Where<ReplicatedFolder>(fldrs => fldrs.Name.ToLower() == folderName.ToLower()).FirstOrDefault<ReplicatedFolder>();
            return (folder != null);
        }
    }

    /// <summary>
    /// A folder which should be replicated to cluster members
    /// </summary>
    public class ReplicatedFolder
    {
        public ReplicatedFolder()
        {
            ReplicationFiles = new List<ReplicationFileInfo>();
        }

        /// <summary>
        /// The name of the folder
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The list of ReplicationFileInformation for all files in the associated folder
        /// </summary>
        public List<ReplicationFileInfo> ReplicationFiles { get; set; }
    }
}
