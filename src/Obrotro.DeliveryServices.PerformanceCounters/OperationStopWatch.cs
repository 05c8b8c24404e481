// Stands in for the undelivered Obrotro.DeliveryServices.PerformanceCounters assembly.
namespace Obrotro.DeliveryServices.PerformanceCounters
{
    using System;
    using System.Diagnostics;

    using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;

    /// <summary>
    /// Times the span from construction to the first Dispose and records it into each timer given;
    /// null timers are skipped.
    /// </summary>
    public class OperationStopWatch : IDisposable
    {
        private readonly IPerformanceTimer[] timers;
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public OperationStopWatch(IPerformanceTimer timer)
            : this(new[] { timer })
        {
        }

        public OperationStopWatch(IPerformanceTimer[] timers)
        {
            this.timers = timers ?? new IPerformanceTimer[0];
        }

        public void Dispose()
        {
            if (!this.stopwatch.IsRunning)
            {
                return;
            }

            this.stopwatch.Stop();
            foreach (var timer in this.timers)
            {
                if (timer != null)
                {
                    timer.RecordDuration(this.stopwatch.Elapsed);
                }
            }
        }
    }
}
