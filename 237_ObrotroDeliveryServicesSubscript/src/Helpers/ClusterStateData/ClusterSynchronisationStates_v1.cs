/*
 * Holds the per-cluster synchronisation times as a list and finds entries by cluster name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers.ClusterStateData
{
    public class ClusterSynchronisationStates_v1 : List<ClusterSynchronisationState_v1>
    {
        public ClusterSynchronisationState_v1 GetCluster(string name)
        {
            // The name match ignores case, and the first match wins. It returns null when no entry
            // has that name.
            return this.FirstOrDefault(clus => clus.ClusterName.Equals(name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
