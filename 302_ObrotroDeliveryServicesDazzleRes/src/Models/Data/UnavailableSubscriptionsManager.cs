using System.Collections.Generic;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;


namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Models.Data
{
    /// <summary>
    /// Implements a subscription manager which cannot be reconstructured due to data unavailability.
    /// </summary>
    public class UnavailableSubscriptionsManager : ISubscriptionsManager
    {
        /// <summary>
        /// Releases all resources used by this manager.
        /// </summary>
        public void Dispose()
        {
            // Do nothing, there is nothing to dispose.
        }

        /// <summary>
        /// Gets a value indicating whether subscription is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        /// <remarks>
        /// The method returns <c>true</c> because there is no way to check for unavailability.
        /// </remarks>
        public bool Enabled { get { return true; } }

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value><c>true</c> if this instance is read only; otherwise, <c>false</c>.</value>
        /// This indicates that there could be both read and write operations, it is not read - only.
        public bool IsReadOnly { get { return false; } }

        /// <summary>
        /// Bulk support is claimed, so bulk calls are routed here and fail with the same
        /// unavailability exception.
        /// </summary>
        public bool SupportsBulkFetch
        {
            get { return true; }
        }

        /// <summary>
        /// Saves all modifications to a persistent data store.
        /// </summary>
        /// <exception cref="SubscriptionsDataSourceUnavailableException">The exception that is thrown indicating data unavailability.</exception>
        public void SaveChanges()
        {
            // Every operation throws SubscriptionsDataSourceUnavailableException, so callers see
            // one failure type whatever they attempt.
            throw new SubscriptionsDataSourceUnavailableException();
        }

        /// <summary>
        /// Gets the subscriptions.
        /// </summary>
        /// <param name="userData">UserData of the querying entity.</param>
        ///  <exception cref="SubscriptionsDataSourceUnavailableException">The exception that is thrown indicating data unavailability.</exception>
        public List<SubscriptionInfo> GetSubscriptions(UserData userData)
        {
            // No cached or empty result is returned; reads fail just as writes do.
            throw new SubscriptionsDataSourceUnavailableException();
        }

        /// <summary>
        /// Gets the subscriptions corresponding to the specified identifiers.
        /// </summary>
        /// <param name="subscriptionIds">List of subscription identifiers.</param>
        /// <returns>Subscription info from the specified ids.</returns>
        /// <exception cref="SubscriptionsDataSourceUnavailableException">The exception that is thrown indicating data unavailability.</exception>
        public List<SubscriptionInfo> GetSubscriptions(IEnumerable<string> subscriptionIds)
        {
            throw new SubscriptionsDataSourceUnavailableException();
        }

        /// <summary>
        /// Gets the subscription.
        /// </summary>
        /// <param name="userData">UserData of the querying entity.</param>
        /// <param name="resourceId">The resource identifier.</param>
        /// <returns></returns>
        /// <exception cref="SubscriptionsDataSourceUnavailableException">The exception that is thrown indicating data unavailability.</exception>
        public SubscriptionInfo GetSubscription(UserData userData, string resourceId)
        {
            // The exception has no message or inner exception, so the caller must supply context
            // when logging it.
            throw new SubscriptionsDataSourceUnavailableException();
        }

        /// <summary>
        /// Adds the subscription.
        /// </summary>
        /// <param name="userData">UserData of the querying entity.</param>
        /// <param name="resourceId">The resource identifier.</param>
        /// <param name="status">Status of the resource subscription.</param>
        /// <param name="properties">The properties in a serialized form.</param>
        /// <returns></returns>
        /// <exception cref="SubscriptionsDataSourceUnavailableException">The exception that is thrown indicating data unavailability.</exception>
        /// <exception cref="SubscriptionsConflictException">The exception that indicates a data conflict.</exception>
        public SubscriptionInfo AddSubscription(UserData userData, string resourceId,string status, SubscriptionProperties properties)
        {
            // The AddSubscription docs list a conflict exception, but only the unavailability
            // exception is ever thrown.
            throw new SubscriptionsDataSourceUnavailableException();
        }

        /// <summary>
        /// Removes the subscription.
        /// </summary>
        /// <param name="userData">UserData of the querying entity.</param>
        /// <param name="resourceId">The resource identifier.</param>
        public OperationResult RemoveSubscription(UserData userData, string resourceId)
        {
            // RemoveSubscription throws rather than returning a failed OperationResult.
            throw new SubscriptionsDataSourceUnavailableException();
        }

        /// <summary>
        /// Modifies the subscription.
        /// </summary>
        /// <param name="userData">UserData of the querying entity.</param>
        /// <param name="resourceId">The resource identifier.</param>
        /// <param name="updateData">Update data used for updating the subscription.</param>
        /// <returns></returns>
        /// <exception cref="SubscriptionsDataSourceUnavailableException">The exception that is thrown indicating data unavailability.</exception>
        public OperationResult UpdateSubscription(UserData userData, string resourceId, SubscriptionUpdateData updateData)
        {
            throw new SubscriptionsDataSourceUnavailableException();
        }

        /// <summary>
        /// Modifies the subscription.
        /// </summary>
        /// <param name="subscriptionId">The subscription identifier.</param>
        /// <param name="updateData">Update data used for updating the subscription.</param>
        /// <returns></returns>
        /// <exception cref="SubscriptionsDataSourceUnavailableException">The exception that is thrown indicating data unavailability.</exception>
        public OperationResult UpdateSubscription(string subscriptionId, SubscriptionUpdateData updateData)
        {
            // Both UpdateSubscription overloads behave identically.
            throw new SubscriptionsDataSourceUnavailableException();
        }
    }
}
