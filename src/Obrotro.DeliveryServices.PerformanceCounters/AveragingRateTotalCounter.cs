// Stands in for the undelivered Obrotro.DeliveryServices.PerformanceCounters assembly.
namespace Obrotro.DeliveryServices.PerformanceCounters
{
    using System;
    using System.Diagnostics;

    using Obrotro.DeliveryServices.PerformanceCounters.Common;
    using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;

    /// <summary>
    /// Times an operation: each recorded duration feeds an average time (with its base), a rate per
    /// second and a running total of operations. Raw counters that are not installed are skipped.
    /// </summary>
    public class AveragingRateTotalCounter : CounterInstanceBase, IPerformanceTimer
    {
        private PerformanceCounter averageTime;
        private PerformanceCounter averageTimeBase;
        private PerformanceCounter rate;
        private PerformanceCounter total;

        public AveragingRateTotalCounter(string categoryName, string counterName)
            : this(categoryName, counterName, null)
        {
        }

        public AveragingRateTotalCounter(string categoryName, string counterName, string instanceName)
            : base(categoryName, counterName, instanceName)
        {
            this.averageTime = this.OpenCounter(CounterNames.AverageTime(counterName));
            this.averageTimeBase = this.OpenCounter(CounterNames.AverageTimeBase(counterName));
            this.rate = this.OpenCounter(CounterNames.Rate(counterName));
            this.total = this.OpenCounter(CounterNames.Total(counterName));
        }

        /// <summary>
        /// The raw counters of one logical counter; the average base must follow its timer.
        /// </summary>
        public static CounterCreationData[] CreateCounterCreationData(string counterName)
        {
            return new[]
                       {
                           new CounterCreationData(CounterNames.AverageTime(counterName), "Average time of " + counterName, PerformanceCounterType.AverageTimer32),
                           new CounterCreationData(CounterNames.AverageTimeBase(counterName), "Base of the average time of " + counterName, PerformanceCounterType.AverageBase),
                           new CounterCreationData(CounterNames.Rate(counterName), counterName + " per second", PerformanceCounterType.RateOfCountsPerSecond32),
                           new CounterCreationData(CounterNames.Total(counterName), "Total of " + counterName, PerformanceCounterType.NumberOfItems64)
                       };
        }

        /// <summary>
        /// Times the span until the returned object is disposed.
        /// </summary>
        public IDisposable GetOperationTimer()
        {
            return new OperationStopWatch(this);
        }

        public void RecordDuration(TimeSpan duration)
        {
            if (this.averageTime != null)
            {
                // An average timer takes its value in Stopwatch ticks.
                this.averageTime.IncrementBy((long)(duration.TotalSeconds * Stopwatch.Frequency));
            }

            if (this.averageTimeBase != null)
            {
                this.averageTimeBase.Increment();
            }

            if (this.rate != null)
            {
                this.rate.Increment();
            }

            if (this.total != null)
            {
                this.total.Increment();
            }
        }

        public void SetTotalItems(long value)
        {
            if (this.total != null)
            {
                this.total.RawValue = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var counter in new[] { this.averageTime, this.averageTimeBase, this.rate, this.total })
                {
                    if (counter != null)
                    {
                        counter.Dispose();
                    }
                }

                this.averageTime = this.averageTimeBase = this.rate = this.total = null;
            }

            base.Dispose(disposing);
        }
    }
}
