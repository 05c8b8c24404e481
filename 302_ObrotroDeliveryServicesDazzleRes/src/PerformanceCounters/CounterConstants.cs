/*
 * Holds the performance counter category name and the seven operation names. CountersInstaller
 * registers these counters, and MonitoringSubscriptionManager times calls against them.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Subscription.PerformanceCounters
{
    /// <summary>
    /// Records performance counters constants.
    /// </summary>
    public static class CounterConstants
    {
        /// <summary>
        /// The category name.
        /// </summary>
        public const string Category = "Obrotro Resource Subscription";

        /// <summary>
        /// The installer and the monitoring wrapper both read these names, so a rename here changes
        /// both sides together.
        /// </summary>
        public const string CounterDispose = "Dispose";

        public const string CounterSaveChanges = "SaveChanges";

        public const string CounterGetSubscriptions = "GetSubscriptions";

        public const string CounterGetSubscription = "GetSubscription";

        public const string CounterAddSubscriptions = "AddSubscriptions";

        public const string CounterRemoveSubscriptions = "RemoveSubscriptions";

        public const string CounterUpdateSubscription = "UpdateSubscription";
    }
}
