namespace Obrotro.DeliveryServices.Mvc.PerformanceCounters
{
    public partial class ControllerActionPerformanceCounter
    {
        /// <summary>
        /// The counter name that the constructor opens and the creation data installs.
        /// </summary>
        private const string ControllerAction = "Controller Action";
    }
}
