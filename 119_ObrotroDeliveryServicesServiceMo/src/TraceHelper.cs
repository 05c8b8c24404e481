namespace Obrotro.DeliveryServices.ServiceMonitor.Service
{
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// Provides Tracer to trace messages.
    /// </summary>
    public static class TraceHelper
    {
        /// <summary>
        /// Gets a tracer for WCF Service.
        /// </summary>
        public static readonly Tracer Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "ServiceMonitor");
    }
}
