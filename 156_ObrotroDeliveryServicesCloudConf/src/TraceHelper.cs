namespace Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service
{
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// Provides Tracer to trace messages.
    /// </summary>
    public static class TraceHelper
    {
        public static readonly Tracer Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "CloudConfigurationSync");
    }
}
