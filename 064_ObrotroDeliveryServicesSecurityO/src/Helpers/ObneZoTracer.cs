namespace Obrotro.DeliveryServices.Security.ObneZo.Helpers
{
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// This class provides an interface to send tracing messages to the various tracers.
    /// </summary>
    public static class ObneZoTracer
    {
        /// <summary>
        /// The call name for the ObneZoentication tracer.
        /// </summary>
        public static readonly string ObneZoTracerName = TracerManager.OBROTRO_PREFIX + "ObneZo";

        private static readonly Tracer tracer = TracerManager.GetTracer(ObneZoTracerName);

        /// <summary>
        /// Provides access to the Tracer itself for writing trace events to.
        /// This will chain through to the StoreFront tracing library.
        /// </summary>
        public static Tracer Tracer => tracer;
    }
}
