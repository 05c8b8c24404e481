/*
 * Defines a store for keyed objects and per-cluster last-synchronisation times, which can be read
 * back later.
 */
using System;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers
{
    public interface ISynchronisationState
    {
        void WriteData(string key, object data);
        object ReadData(string key);

        DateTime GetLastClusterSynchronisationTime(string clusterName);
        void SetLastClusterSynchronisationTime(string clusterName, DateTime lastSynchronised);
    }
}
