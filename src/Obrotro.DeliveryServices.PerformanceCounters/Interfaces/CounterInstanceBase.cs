// Stands in for the undelivered Obrotro.DeliveryServices.PerformanceCounters assembly.
namespace Obrotro.DeliveryServices.PerformanceCounters.Interfaces
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// A named counter of a performance counter category, for one instance when an instance name is
    /// given. Raw counters are opened only when the category and the counter are installed on the
    /// machine; otherwise they stay null and writing to them does nothing, so callers run unchanged
    /// where the counters were never installed.
    /// </summary>
    public abstract class CounterInstanceBase : IDisposable
    {
        private const int MaximumInstanceNameLength = 127;

        protected bool disposed;

        protected CounterInstanceBase(string categoryName, string counterName, string instanceName)
        {
            this.CategoryName = categoryName;
            this.CounterName = counterName;
            this.InstanceName = MakeSafeInstanceName(instanceName);
        }

        public string CategoryName { get; private set; }

        public string CounterName { get; private set; }

        public string InstanceName { get; private set; }

        /// <summary>
        /// Replaces the characters that instance names may not hold, "(" by "[", ")" by "]" and
        /// "#", "/", "\" by "_", and cuts the name to 127 characters.
        /// </summary>
        public static string MakeSafeInstanceName(string instanceName)
        {
            if (string.IsNullOrEmpty(instanceName))
            {
                return instanceName;
            }

            var safeName = instanceName.Replace('(', '[').Replace(')', ']').Replace('#', '_').Replace('/', '_').Replace('\\', '_');
            return safeName.Length > MaximumInstanceNameLength ? safeName.Substring(0, MaximumInstanceNameLength) : safeName;
        }

        /// <summary>
        /// Opens a writable raw counter of this category and instance, or gives null when the
        /// category or the counter is not installed.
        /// </summary>
        protected PerformanceCounter OpenCounter(string rawCounterName)
        {
            if (!PerformanceCounterCategory.Exists(this.CategoryName) || !PerformanceCounterCategory.CounterExists(rawCounterName, this.CategoryName))
            {
                return null;
            }

            return string.IsNullOrEmpty(this.InstanceName)
                       ? new PerformanceCounter(this.CategoryName, rawCounterName, false)
                       : new PerformanceCounter(this.CategoryName, rawCounterName, this.InstanceName, false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            this.disposed = true;
        }
    }
}
