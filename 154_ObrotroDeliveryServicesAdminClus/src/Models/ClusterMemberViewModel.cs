/*
 * Carries a cluster member's display name, synchronization status and status message, which code
 * outside this assembly can read but not set.
 */
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Cluster.Model;

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Models
{
    public class ClusterMemberViewModel
    {
        public string DisplayName { get; internal set; }
        public SynchronizationStatus SyncStatus { get; internal set; }
        public string StatusMessage { get; internal set; }
    }

}
