/*
 * Ties an averaging rate-and-total performance counter to one fixed category and counter name,
 * with a separate instance for each instance name given.
 */
namespace Obrotro.DeliveryServices.Mvc.PerformanceCounters
{
    using System.Diagnostics;

    using global::Obrotro.DeliveryServices.PerformanceCounters;

    public partial class ControllerActionPerformanceCounter : AveragingRateTotalCounter
    {
        public ControllerActionPerformanceCounter(string instanceName)
            : base("Obrotro Delivery Services Web Application", "Controller Action", instanceName)
        {
        }

        /// <summary>
        /// Gives the counter definitions needed to register the category, built by the base class
        /// from ControllerAction.
        /// </summary>
        public static CounterCreationData[] CreateCounterCreationData()
        {
            return AveragingRateTotalCounter.CreateCounterCreationData(ControllerAction);
        }
    }
}
