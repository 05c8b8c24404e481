using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    /// <summary>
    /// Disposable, so callers should dispose each manager they create; changes go to the store
    /// through SaveChanges.
    /// </summary>
    public interface ISubscriptionsManager : IDisposable
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Enabled", Justification = "compatibility")]
        bool Enabled { get; }

        /// <summary>
        /// Persists pending changes; add, update and remove may only take effect after this call.
        /// </summary>
        void SaveChanges();

        List<SubscriptionInfo> GetSubscriptions(UserData userData);

        /// <summary>
        /// Returns multiple subscriptions for the user. API signature can match GetSubscriptions(), if needed
        /// </summary>
        List<SubscriptionInfo> GetSubscriptions(IEnumerable<string> subscriptionIds);

        SubscriptionInfo GetSubscription(UserData userData, string resourceId);

        SubscriptionInfo AddSubscription(UserData userData, string resourceId, string status, SubscriptionProperties properties);

        /// <summary>
        /// Returns Missing when the subscription is not found, and never throws for that case.
        /// </summary>
        OperationResult RemoveSubscription(UserData userData, string resourceId);

        OperationResult UpdateSubscription(UserData userData, string resourceId, SubscriptionUpdateData updateData);

        /// <summary>
        /// Update the subscription for that particular id.
        /// </summary>
        /// <param name="subscriptionId">The subscription id.</param>
        /// <param name="updateData">The subscription update data.</param>
        OperationResult UpdateSubscription(string subscriptionId, SubscriptionUpdateData updateData);

        /// <summary>
        /// Whether subscriptions has read only access
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// Indicates whether GetSubscriptions() can return all the user's subscription in a single call.
        /// </summary>
        bool SupportsBulkFetch { get; }
    }
}
