/*
 * Publishes each store's subscription entry count to a multi-instance performance counter, with
 * one instance per store name. RecordSubscriptionCount looks up the store's counter in a static
 * cache, building it on first use under an instance name made valid, then sets its value.
 * CreateCounterCreationData supplies the counter definitions that the installer registers for the
 * category.
 */
using System;
using System.Diagnostics;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.SubscriptionsStoreService.PerformanceCounters
{
    public class SubscriptionsCounter
    {
        private const int MaximumInstanceNameLength = 127;

        /// <summary>
        /// Keyed by the raw store name, so a store name is only made valid when its counter is
        /// first built.
        /// </summary>
        private static readonly SetOnceCache<string, Int64ItemsCounter> storeSubscriptionsCounters = new SetOnceCache<string, Int64ItemsCounter>();

        public static void RecordSubscriptionCount(string storeName, long count)
        {
            storeSubscriptionsCounters.GetOrCreate(storeName, CreateSubscriptionEntriesCounter).SetValue(count);
        }

        internal static CounterCreationData[] CreateCounterCreationData()
        {
            return Int64ItemsCounter.CreateCounterCreationData(CounterConstants.SubscriptionEntriesCounter);
        }

        private static Int64ItemsCounter CreateSubscriptionEntriesCounter(string storeName)
        {
            var instanceName = GetValidInstanceName(storeName);
            return new Int64ItemsCounter(
                                        CounterConstants.Category, 
                                        CounterConstants.SubscriptionEntriesCounter,
                                        instanceName);
        }

        private static string GetValidInstanceName(string storeName)
        {
            var instanceName = storeName;
            if (String.IsNullOrEmpty(instanceName))
            {
                // Produce some non-empty instance name - empty value is not allowed
                instanceName = "_";
            }
            else if (instanceName.Length > MaximumInstanceNameLength)
            {
                // A 200-character store name becomes its first 127 characters.
                instanceName = instanceName.Substring(0, MaximumInstanceNameLength);
            }
            return instanceName;
        }
    }
}
