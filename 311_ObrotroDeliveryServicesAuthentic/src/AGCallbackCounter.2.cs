using Obrotro.DeliveryServices.PerformanceCounters;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.PerformanceCounters
{
    public partial class AGCallbackCounter : AverageRateTotalCounterStopWatch
    {
        /// <summary>
        /// Registers under category "Obrotro AG Basic" with counter name "AG Callback"; the base
        /// class handles the timing.
        /// </summary>
        public AGCallbackCounter(): base("Obrotro AG Basic", "AG Callback", true) { }

        /// <summary>
        /// Builds the creation data needed before registering this category's counters.
        /// </summary>
        public static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(AGCallbackName);
        }
    }
}
