// Stands in for the undelivered Obrotro.DeliveryServices.PerformanceCounters assembly.
namespace Obrotro.DeliveryServices.PerformanceCounters
{
    using System.Diagnostics;

    /// <summary>
    /// An averaging rate total counter that times itself: created in a using block with
    /// startTiming true, it records the span from construction to its disposal once.
    /// </summary>
    public class AverageRateTotalCounterStopWatch : AveragingRateTotalCounter
    {
        private readonly Stopwatch stopwatch = new Stopwatch();

        public AverageRateTotalCounterStopWatch(string categoryName, string counterName, bool startTiming)
            : base(categoryName, counterName)
        {
            if (startTiming)
            {
                this.stopwatch.Start();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !this.disposed && this.stopwatch.IsRunning)
            {
                this.stopwatch.Stop();
                this.RecordDuration(this.stopwatch.Elapsed);
            }

            base.Dispose(disposing);
        }
    }
}
