/*
 * Holds the performance counter category and counter names that the installer and the runtime
 * counters share.
 */
namespace Obrotro.DeliveryServices.SubscriptionsStoreService.PerformanceCounters
{
    public static class CounterConstants
    {
        public static readonly string Category = "Obrotro Subscription Store";
        public static readonly string SubscriptionEntriesCounter = "Subscription Entries Count (including unpurged deleted records)";
    }
}
