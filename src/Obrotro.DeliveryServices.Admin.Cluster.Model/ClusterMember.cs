// The admin cluster model's ClusterMember: one server of the group, its replication state and
// whether it is the source of the configuration.
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Admin.Cluster.Model
{
    public class ClusterMember
    {
        public ServerInfo ServerInfo { get; set; }
        public SynchronisationState SyncState { get; set; }
        public SynchronizationStatus SyncStatus { get; set; }
        public bool IsSourceServer { get; set; }
    }
}
