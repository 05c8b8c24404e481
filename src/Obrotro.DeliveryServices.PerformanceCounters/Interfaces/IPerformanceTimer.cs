// Stands in for the undelivered Obrotro.DeliveryServices.PerformanceCounters assembly.
namespace Obrotro.DeliveryServices.PerformanceCounters.Interfaces
{
    using System;

    /// <summary>
    /// A counter that takes the duration of one timed operation.
    /// </summary>
    public interface IPerformanceTimer
    {
        void RecordDuration(TimeSpan duration);
    }
}
