using System.Collections.Generic;
using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers
{
    /// <summary>
    /// The hostnames of the server group's members, as the configuration replication reads them.
    /// </summary>
    public static class ClusterHelper
    {
        public static List<string> GetClusterMembers()
        {
            return new ConfigurationReaderBL().GetClusterMemberNames();
        }
    }
}
