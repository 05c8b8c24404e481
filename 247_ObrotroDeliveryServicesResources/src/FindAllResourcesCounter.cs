/*
 * Defines the counter for finding all resources. The constructor binds it to the shared category
 * by name, and the static factory supplies its definitions to the installer.
 */
using Obrotro.DeliveryServices.PerformanceCounters;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.ResourcesCommon.PerformanceCounters
{
    public class FindAllResourcesCounter : AveragingRateTotalCounter
    {
        public FindAllResourcesCounter()
            : base("Obrotro Resources Common", "Find all resources")
        {
        }

        new public static CounterCreationData[] CreateCounterCreationData()
        {
            return AveragingRateTotalCounter.CreateCounterCreationData("Find all resources");
        }
    }
}
