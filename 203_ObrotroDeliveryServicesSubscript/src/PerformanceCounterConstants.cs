namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.PerfCounters
{
    /// <summary>
    /// Constants for <see cref="SynchronisationMetrics"/>.
    /// </summary>
    public class PerformanceCounterConstants
    {
        /// <summary>
        /// Name of subscriptions transfer performance counters.
        /// </summary>
        public const string Category = "Obrotro Subscription Store Synchronization";

        /// <summary>
        /// Name of transferring Subscriptions boolean performance counter.
        /// </summary>
        public const string SubscriptionsSynchronisingCounter = "Subscriptions Store Synchronizing";

        /// <summary>
        /// Name of number of Subscriptions synchronised performance counter.
        /// </summary>
        public const string SubscriptionsSynchronisedCounter = "Number Subscriptions Synchronized";

        /// <summary>
        /// Name of number of Subscriptions transferred performance counter.
        /// </summary>
        public const string SubscriptionsFoundCounter = "Number Subscriptions Transferred";
    }
}
