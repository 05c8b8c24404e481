// Stands in for the undelivered Obrotro.DeliveryServices.PerformanceCounters assembly.
namespace Obrotro.DeliveryServices.PerformanceCounters.Common
{
    /// <summary>
    /// Names of the raw counters that make up an averaging rate total counter, shared by its
    /// creation data and by the counter that opens them.
    /// </summary>
    public static class CounterNames
    {
        public static string AverageTime(string counterName)
        {
            return counterName + " Average Time";
        }

        public static string AverageTimeBase(string counterName)
        {
            return counterName + " Average Time Base";
        }

        public static string Rate(string counterName)
        {
            return counterName + " Per Second";
        }

        public static string Total(string counterName)
        {
            return counterName + " Total";
        }
    }
}
