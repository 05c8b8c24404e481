// The admin console's configuration replication operations (implemented by
// ConfigurationReplicationBL, 009).
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;

namespace Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces
{
    public interface IConfigurationReplicationBL
    {
        void PushConfigurationToCluster();
        SynchronisationState GetLocalSynchronisationState();
        SynchronisationState GetRemoteSynchronisationState(string clusterMemberHostname);
        void ClearLocalClusterMemberDetailsCache();
    }
}
