/*
 * Holds one cluster's name and the time it was last synchronised.
 */
using System;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers.ClusterStateData
{
    public class ClusterSynchronisationState_v1
    {
        public string ClusterName { get; set; }

        public DateTime LastSynchronised { get; set; }
    }
}
