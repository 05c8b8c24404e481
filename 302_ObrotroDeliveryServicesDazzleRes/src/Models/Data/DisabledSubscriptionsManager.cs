/*
 * Stands in as an ISubscriptionsManager for when subscriptions are switched off. Enabled is fixed
 * at false, while IsReadOnly and SupportsBulkFetch return fixed values of false and true. The
 * manager holds no state and no connection.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;


namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Models.Data
{
    public class DisabledSubscriptionsManager : ISubscriptionsManager
    {
        /// <summary>
        /// Returning false here is the only sign this manager gives that subscriptions are off. The
        /// other two flags are constants and do not depend on any store.
        /// </summary>
        public bool Enabled { get { return false; } }
        public bool IsReadOnly { get { return false; } }
        public bool SupportsBulkFetch { get { return true; } }

        /// <summary>
        /// There is nothing to release, so disposing is a no-op and may be repeated.
        /// </summary>
        public void Dispose()
        {
        }

        public void SaveChanges()
        {
            throw new NotImplementedException();
        }

        public List<SubscriptionInfo> GetSubscriptions(UserData userData)
        {
            throw new NotImplementedException();
        }

        public List<SubscriptionInfo> GetSubscriptions(IEnumerable<string> subscriptionIds)
        {
            throw new NotImplementedException();
        }

        public SubscriptionInfo GetSubscription(UserData userData, string resourceId)
        {
            throw new NotImplementedException();
        }

        public SubscriptionInfo AddSubscription(UserData userData, string resourceId,string status, SubscriptionProperties properties)
        {
            throw new NotImplementedException();
        }

        public OperationResult RemoveSubscription(UserData userData, string resourceId)
        {
            throw new NotImplementedException();
        }

        public OperationResult UpdateSubscription(UserData userData, string resourceId, SubscriptionUpdateData updateData)
        {
            throw new NotImplementedException();
        }

        public OperationResult UpdateSubscription(string subscriptionId, SubscriptionUpdateData updateData)
        {
            throw new NotImplementedException();
        }
    }
}
