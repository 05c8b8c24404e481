// Stands in for the undelivered Obrotro.DeliveryServices.PerformanceCounters assembly.
namespace Obrotro.DeliveryServices.PerformanceCounters
{
    using System.Diagnostics;

    using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;

    /// <summary>
    /// A single 64-bit number of items. Where it is not installed, it reads 0 and ignores writes.
    /// </summary>
    public class Int64ItemsCounter : CounterInstanceBase
    {
        private PerformanceCounter counter;

        public Int64ItemsCounter(string categoryName, string counterName)
            : this(categoryName, counterName, null)
        {
        }

        public Int64ItemsCounter(string categoryName, string counterName, string instanceName)
            : base(categoryName, counterName, instanceName)
        {
            this.counter = this.OpenCounter(counterName);
        }

        public static CounterCreationData[] CreateCounterCreationData(string counterName)
        {
            return new[] { new CounterCreationData(counterName, counterName, PerformanceCounterType.NumberOfItems64) };
        }

        public long GetValue()
        {
            return this.counter == null ? 0 : this.counter.RawValue;
        }

        public void SetValue(long value)
        {
            if (this.counter != null)
            {
                this.counter.RawValue = value;
            }
        }

        public void Increment()
        {
            this.Increment(1);
        }

        public void Increment(long value)
        {
            if (this.counter != null)
            {
                this.counter.IncrementBy(value);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.counter != null)
            {
                this.counter.Dispose();
                this.counter = null;
            }

            base.Dispose(disposing);
        }
    }
}
