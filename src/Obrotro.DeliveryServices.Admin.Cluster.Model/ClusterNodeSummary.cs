// The admin cluster model's ClusterNodeSummary: the members of this server group, as read by
// ClusterConfigurationBL.GetSummary.
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Cluster.Model
{
    public class ClusterNodeSummary
    {
        public ClusterNodeSummary()
        {
            Members = new List<ClusterMember>();
        }

        public List<ClusterMember> Members { get; set; }
    }
}
