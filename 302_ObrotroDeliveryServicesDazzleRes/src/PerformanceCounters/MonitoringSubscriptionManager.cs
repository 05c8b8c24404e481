using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.PerformanceCounters;


namespace Obrotro.DeliveryServices.DazzleResources.Subscription.PerformanceCounters
{
    /// <summary>
    /// Performance counters wrapper for data access subscription layer.
    /// </summary>
    public class MonitoringSubscriptionManager : ISubscriptionsManager
    {
        #region Counters
         
        /// <summary>
        /// The counters are static, so every wrapper instance feeds the same process-wide counters.
        /// </summary>
        private static readonly AveragingRateTotalCounter DisposeCounter =
            new AveragingRateTotalCounter(CounterConstants.Category, CounterConstants.CounterDispose);
        private static readonly AveragingRateTotalCounter SaveChangesCounter =
            new AveragingRateTotalCounter(CounterConstants.Category, CounterConstants.CounterSaveChanges);
        private static readonly AveragingRateTotalCounter GetSubscriptionsCounter =
            new AveragingRateTotalCounter(CounterConstants.Category, CounterConstants.CounterGetSubscriptions);
        private static readonly AveragingRateTotalCounter GetSubscriptionCounter =
            new AveragingRateTotalCounter(CounterConstants.Category, CounterConstants.CounterGetSubscription);
        private static readonly AveragingRateTotalCounter AddSubscriptionCounter =
            new AveragingRateTotalCounter(CounterConstants.Category, CounterConstants.CounterAddSubscriptions);
        private static readonly AveragingRateTotalCounter RemoveSubscriptionCounter =
            new AveragingRateTotalCounter(CounterConstants.Category, CounterConstants.CounterRemoveSubscriptions);
        private static readonly AveragingRateTotalCounter UpdateSubscriptionCounter =
            new AveragingRateTotalCounter(CounterConstants.Category, CounterConstants.CounterUpdateSubscription);

        #endregion

        #region Properties

        /// <summary>
        /// This is the wrapped manager that every call is forwarded to; it is never null after
        /// construction.
        /// </summary>
        public ISubscriptionsManager Manager { get; private set; }

        #endregion

        /// <summary>
        /// Decorator that times each operation of the inner manager without changing results or
        /// exceptions.
        /// </summary>
        public MonitoringSubscriptionManager(ISubscriptionsManager manager)
        {
            // Rejecting null here keeps every forwarded call free of null checks.
            if (manager == null)
            {
                throw new ArgumentNullException("manager");
            }
            Manager = manager;
        }

        #region Implementation of ISubscriptionsManager

        /// <summary>
        /// Gets a value indicating whether subscription is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled
        {
            get { return Manager.Enabled; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value><c>true</c> if this instance is read only; otherwise, <c>false</c>.</value>
        public bool IsReadOnly
        {
            get { return Manager.IsReadOnly; }
        }

        /// <summary>
        /// The flags are passed straight through and are not timed; only operations are measured.
        /// </summary>
        public bool SupportsBulkFetch
        {
            get { return Manager.SupportsBulkFetch; }
        }

        /// <summary>
        /// Releases all resources used by the wrapped manager.
        /// </summary>
        public void Dispose()
        {
            // The timer is disposed after the inner Dispose returns, so a throwing Dispose is
            // still measured.
            using (DisposeCounter.GetOperationTimer())
            {
                Manager.Dispose();

            }
        }

        /// <summary>
        /// Saves all modifications to a persistent data store.
        /// </summary>
        /// <exception cref="Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions.SubscriptionsConflictException">Encountered a conflict reported by the data source.</exception>
        /// <exception cref="Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions.SubscriptionsDataSourceUnavailableException">Data source is not reachable.</exception>
        /// <exception cref="Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions.SubscriptionsConfigurationException">The configuration source could not be accessed.</exception>
        public void SaveChanges()
        {
            using (SaveChangesCounter.GetOperationTimer())
            {
                Manager.SaveChanges();
            }
        }

        /// <summary>
        /// Gets the subscriptions.
        /// </summary>
        /// <param name="userData">UserData of the querying entity.</param>
        public List<SubscriptionInfo> GetSubscriptions(UserData userData)
        {
            using (GetSubscriptionsCounter.GetOperationTimer())
            {
                // Returning inside the using block stops the timer after the inner call completes,
                // exceptions included.
                return Manager.GetSubscriptions(userData);
            }
        }

        /// <summary>
        /// Gets the subscriptions corresponding to the specified identifiers.
        /// </summary>
        /// <param name="subscriptionIds">List of subscription identifiers.</param>
        /// <returns>Subscription info from the specified ids.</returns>
        public List<SubscriptionInfo> GetSubscriptions(IEnumerable<string> subscriptionIds)
        {
            // Both GetSubscriptions overloads share one counter, so their averages are combined.
            using (GetSubscriptionsCounter.GetOperationTimer())
            {
                return Manager.GetSubscriptions(subscriptionIds);
            }
        }

        public SubscriptionInfo GetSubscription(UserData userData, string resourceId)
        {
            using (GetSubscriptionCounter.GetOperationTimer())
            {
                return Manager.GetSubscription(userData, resourceId);
            }
        }

        public SubscriptionInfo AddSubscription(UserData userData, string resourceId, string status, SubscriptionProperties properties)
        {
            // The counter is named AddSubscriptions but times this single-item add.
            using (AddSubscriptionCounter.GetOperationTimer())
            {
                return Manager.AddSubscription(userData, resourceId, status, properties);
            }
        }

        public OperationResult RemoveSubscription(UserData userData, string resourceId)
        {
            using (RemoveSubscriptionCounter.GetOperationTimer())
            {
                return Manager.RemoveSubscription(userData, resourceId);
            }
        }

        public OperationResult UpdateSubscription(UserData userData, string resourceId, SubscriptionUpdateData updateData)
        {
            // Both UpdateSubscription overloads report to the same counter.
            using (UpdateSubscriptionCounter.GetOperationTimer())
            {
                return Manager.UpdateSubscription(userData,resourceId, updateData);
            }
        }

        public OperationResult UpdateSubscription(string subscriptionId, SubscriptionUpdateData updateData)
        {
            using (UpdateSubscriptionCounter.GetOperationTimer())
            {
                return Manager.UpdateSubscription(subscriptionId, updateData);
            }
        }

        #endregion
    }
}
