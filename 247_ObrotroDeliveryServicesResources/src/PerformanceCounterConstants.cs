/*
 * Holds the category and counter names for the resources performance counters. The installer reads
 * Category, but the counter classes repeat these strings as literals, so an edit must be made in
 * both places.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.PerformanceCounters
{
    public class PerformanceCounterConstants
    {    
        public const string Category = "Obrotro Resources Common";
        public const string FindAllResourcesCounterName = "Find all resources";
        public const string FindResourcesByIdCounterName = "Find resource by id";
        public const string IcaLaunchCounterName = "ICA Launch";
        public const string RadeLaunchCounterName = "Rade Launch";
        public const string FindSessionByIdCounterName = "Find session by id";
    }
}
