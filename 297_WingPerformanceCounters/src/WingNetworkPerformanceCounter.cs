/*
 * Ties the base averaging rate/total counter to one fixed category and its "Network Traffic"
 * counter. It also supplies the creation data that the installer registers.
 */
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;

namespace WingPerformanceCounters
{
    public class WingNetworkPerformanceCounter : AveragingRateTotalCounter
    {
        static WingNetworkPerformanceCounter()
        {
            Category = "Obrotro Xml Service Communication";
        }

        public WingNetworkPerformanceCounter() : base(Category, "Network Traffic") { }
        /// <summary>
        /// The instance name keeps this object's readings apart within the multi-instance category
        /// that the installer creates.
        /// </summary>
        public WingNetworkPerformanceCounter(string instanceName) : base(Category, "Network Traffic", instanceName) { }
        internal static CounterCreationData[] CreateCounterCreationData()
        {
            return CreateCounterCreationData(ThisCounterName);
        }
    }
}
