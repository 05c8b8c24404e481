using System;
using System.Collections.Generic;
using System.IO;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Replication
{
    /// <summary>
    /// Selects how a key lookup touches the coordinator's sync host count; see
    /// GetSubscriptionsByKeys.
    /// </summary>
    public enum ReplicationSyncHostMode
    {
        /// <summary>
        /// Omit is the default for lookups, so ordinary client reads leave the count unchanged.
        /// </summary>
        Omit,       // don't modify sync host data
        /// <summary>
        /// Get increments the count and Set decrements it, so calls should be paired to keep the
        /// count balanced.
        /// </summary>
        Get,
        Set
    }

    /// <summary>
    /// Manage subscription data and ensure that every subscription entity is successfully replicated
    /// to all subscription store servers in the farm.
    /// </summary>
    public interface IReplicatedSubscriptionManager
    {
        /// <summary>
        /// Adds or updates a group of subscription entities. 
        /// </summary>
        /// <param name="subscriptions"></param>
        void AddOrUpdateSubscriptions(IEnumerable<SubscriptionInfoWithUserName> subscriptions);

        /// <summary>
        /// Adds or updates a new subscription entity.
        /// </summary>
        /// <param name="sub">Subscription data to be set.</param>
        /// <param name="bulkUpdate">Whether bulk update the data or not</param>
        void AddOrUpdateSubscription(SubscriptionInfoWithUserName sub, bool bulkUpdate = false);

        /// <summary>
        /// Marks the entries as deleted
        /// </summary>
        void MarkSubscriptionsDeleted();
        
        /// <summary>
        /// Gets a list of subscriptions by keys (called from client side)
        /// </summary>
        /// <param name="subscriptionKeys">Keys to get</param>
        /// <param name="syncHostMode">Omit (default): don't update the coordinator's sync host count
        ///                            Get: increment the coordinator's count
        ///                            Set: decrement the coordinator's count</param>
        /// <returns>List of subscriptions corresponding to the given keys</returns>
        List<SubscriptionInfoWithUserName> GetSubscriptionsByKeys(IEnumerable<string> subscriptionKeys, ReplicationSyncHostMode syncHostMode = ReplicationSyncHostMode.Omit);

        /// <summary>
        /// Get all subscription keys and Updated time stamp from lastUpdated to Now
        /// </summary>
        /// <param name="lastUpdated">Time stamp should be looked up, null means DateTime.MinValue</param>
        /// <param name="remoteHostname">The remote source hostname, if local server, set it NULL</param>
        /// <returns>CSV formatted input stream</returns>
        Stream GetAllSubscriptionsKeysUpdatedSince(DateTime lastUpdated, string remoteHostname = null);
    }
}
