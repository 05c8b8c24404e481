using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    /// <summary>
    /// Trace helper class
    /// </summary>
    public static class TraceHelper
    {
        static TraceHelper()
        {
            // Runs once, on first use of TraceHelper, so every caller shares the same tracer.
            Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "WingServiceCore");
        }

        /// <summary>
        /// Gets the Tracer
        /// </summary>
        public static Tracer Tracer { get; private set; }
    }
}
