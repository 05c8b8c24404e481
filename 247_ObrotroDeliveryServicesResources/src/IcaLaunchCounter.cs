/*
 * Counter for ICA launches. The name passed to the base constructor and the name passed to the
 * factory must be identical so the running counter matches its installed definition.
 */
using Obrotro.DeliveryServices.PerformanceCounters;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.ResourcesCommon.PerformanceCounters
{
    public class IcaLaunchCounter : AveragingRateTotalCounter
    {
        public IcaLaunchCounter()
            : base("Obrotro Resources Common", "ICA Launch")
        {
        }

        new public static CounterCreationData[] CreateCounterCreationData()
        {
            return AveragingRateTotalCounter.CreateCounterCreationData("ICA Launch");
        }
    }
}
