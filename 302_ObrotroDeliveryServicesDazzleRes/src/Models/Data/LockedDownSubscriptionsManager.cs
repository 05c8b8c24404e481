using System.Collections.Generic;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;


namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Models.Data
{
    public class LockedDownSubscriptionsManager : ISubscriptionsManager
    {
        /// <summary>
        /// Gets a value indicating whether subscription is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value><c>true</c> if this instance is read only; otherwise, <c>false</c>.</value>
        public bool IsReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// Callers are made to query one resource at a time, since bulk reads always return an
        /// empty list.
        /// </summary>
        public bool SupportsBulkFetch
        {
            get { return false; }
        }

        /// <summary>
        /// Releases all resources used by this manager.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Saves all modifications to a persistent data store.
        /// </summary>
        /// <exception cref="Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions.SubscriptionsConflictException">Encountered a conflict reported by the data source.</exception>
        /// <exception cref="Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions.SubscriptionsDataSourceUnavailableException">Data source is not reachable.</exception>
        /// <exception cref="Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions.SubscriptionsConfigurationException">The configuration source could not be accessed.</exception>
        public void SaveChanges()
        {
        }

        /// <summary>
        /// Gets the subscriptions.
        /// </summary>
        /// <param name="userData">UserData of the querying entity.</param>
        public List<SubscriptionInfo> GetSubscriptions(UserData userData)
        {
            // Implements returning the empty set.
            return new List<SubscriptionInfo>();
        }

        /// <summary>
        /// Gets the subscriptions corresponding to the specified identifiers.
        /// </summary>
        /// <param name="subscriptionIds">List of subscription identifiers.</param>
        /// <returns>Subscription info from the specified ids.</returns>
        public List<SubscriptionInfo> GetSubscriptions(IEnumerable<string> subscriptionIds)
        {
            // Implements returning the empty set.
            return new List<SubscriptionInfo>();
        }

        /// <summary>
        /// Any resource queried comes back as subscribed, even though GetSubscriptions lists
        /// nothing.
        /// </summary>
        public SubscriptionInfo GetSubscription(UserData userData, string resourceId)
        {
            // Implements with subscribing to get the info back.
            return GetSubscribedInfo(resourceId);
        }

        /// <summary>
        /// The status and properties passed in are ignored; the result is always the fixed
        /// subscribed record.
        /// </summary>
        public SubscriptionInfo AddSubscription(UserData userData, string resourceId, string status, SubscriptionProperties properties)
        {
            // Implements with subscribing to get the info back.
            return GetSubscribedInfo(resourceId);
        }

        /// <summary>
        /// Reports success even though nothing is removed, so a later get still returns the
        /// resource as subscribed.
        /// </summary>
        public OperationResult RemoveSubscription(UserData userData, string resourceId)
        {
            // Implements retutrning success.
            return OperationResult.Success;
        }

        public OperationResult UpdateSubscription(UserData userData, string resourceId, SubscriptionUpdateData updateData)
        {
            // Implements retutrning success.
            return OperationResult.Success;
        }

        public OperationResult UpdateSubscription(string subscriptionId, SubscriptionUpdateData updateData)
        {
            // Implements retutrning success.
            return OperationResult.Success;
        }

        /// <summary>
        /// The subscription id is set to the resource id, so both identify the same record; the
        /// properties are always null.
        /// </summary>
        private SubscriptionInfo GetSubscribedInfo(string resourceId)
        {
            return new SubscriptionInfo
            {
                SubscriptionId = resourceId,
                ResourceId = resourceId,
                Status = "subscribed",
                Properties = null
            };
        }
    }
}
