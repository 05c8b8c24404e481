/*
 * Wraps the stopwatch-based average, rate and total counter base under the fixed name "AG
 * Callback", and supplies matching creation data for installation.
 */
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.PerformanceCounters
{
    public class AGCallbackCounter : AverageRateTotalCounterStopWatch
    {
        public const string AGCallbackName = "AG Callback";

        /// <summary>
        /// The category here must equal the installer's CategoryName, or the counter has no
        /// installed category to write to.
        /// </summary>
        public AGCallbackCounter()
            :base("Obrotro AG Basic", "AG Callback", true)
        { }
        public static CounterCreationData[] CreateCounterCreationData()
        {
            return AverageRateTotalCounterStopWatch.CreateCounterCreationData(AGCallbackName);
        }
    }
}
