/*
 * Publishes subscription synchronisation progress through three Int64ItemsCounter performance
 * counters in the category named by PerformanceCounterConstants, which CountersInstaller
 * registers. The constructor zeroes all three counters. Start raises the in-progress counter and
 * starts a stopwatch, and Stop zeroes that counter and stops the stopwatch. The two Update methods
 * report counts between those calls, and Dispose releases the counters.
 */
namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.PerfCounters
{
    using System;
    using System.Diagnostics;

    using Obrotro.DeliveryServices.PerformanceCounters;

    /// <summary>
    /// Metrics for Subscriptions transfer.
    /// </summary>
    public class SynchronisationMetrics : ISynchronisationMetrics, IDisposable
    {
        private readonly Stopwatch stopwatch = new Stopwatch();
        /// <summary>
        /// Acts as a flag: zero means idle, and Start sets it to 50 for the length of a run.
        /// </summary>
        private Int64ItemsCounter synchroniseInProgressCounter = new Int64ItemsCounter(PerformanceCounterConstants.Category, PerformanceCounterConstants.SubscriptionsSynchronisingCounter);
        private Int64ItemsCounter synchronisedCounter = new Int64ItemsCounter(PerformanceCounterConstants.Category, PerformanceCounterConstants.SubscriptionsSynchronisedCounter);
        private Int64ItemsCounter subsFoundCounter = new Int64ItemsCounter(PerformanceCounterConstants.Category, PerformanceCounterConstants.SubscriptionsFoundCounter);

        public SynchronisationMetrics()
        {
            // Set counter values to avoid strange last value issues like wrap around.
            this.synchroniseInProgressCounter.SetValue(0);
            this.synchronisedCounter.SetValue(0);
            this.subsFoundCounter.SetValue(0);
        }

        /// <summary>
        /// Start Subscriptions synchronisation.
        /// </summary>
        public void Start()
        {
            this.synchroniseInProgressCounter.SetValue(0);
            this.synchroniseInProgressCounter.SetValue(50); // This should equate to true
            this.stopwatch.Start();
        }

        /// <summary>
        /// Stop Subscriptions synchronisation.
        /// </summary>
        public void Stop()
        {
            this.synchroniseInProgressCounter.SetValue(0);
            this.stopwatch.Stop();            
        }

        /// <inheritdoc />
        public void UpdateSubscriptionsFound(long subscriptionCount)
        {
            // Overwrites rather than adds, so callers pass a running total; for example, reporting
            // 10 and then 25 leaves the counter at 25, not 35.
            this.subsFoundCounter.SetValue(subscriptionCount);       
        }

        /// <inheritdoc />
        public void UpdateSubscriptionsSynchronised(long subscriptionCount)
        {
            // Same absolute-value rule as the found counter.
            this.synchronisedCounter.SetValue(subscriptionCount);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Each counter is disposed and its field set to null, so a second Dispose skips it;
            // any other method called after Dispose would dereference a null field.
            if (this.synchroniseInProgressCounter != null)
            {
                this.synchroniseInProgressCounter.Dispose();
                this.synchroniseInProgressCounter = null;
            }

            if (this.synchronisedCounter != null)
            {
                this.synchronisedCounter.Dispose();
                this.synchronisedCounter = null;
            }

            if (this.subsFoundCounter != null)
            {
                this.subsFoundCounter.Dispose();
                this.subsFoundCounter = null;
            }
        }
    }
}
