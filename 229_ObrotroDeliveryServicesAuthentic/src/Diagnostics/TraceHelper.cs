using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.IntegratedWindows.Diagnostics
{

    /// <summary>
    /// This class serves as an entry point for tracing in protocols modules.
    /// Usage:
    /// TraceHelper.Tracer.WriteVerbose("writing a verbose tracing"); 
    /// </summary>
    public static class TraceHelper
    {
        /// <summary>
        /// Built-in tracer name for the traces.
        /// </summary>
        public static readonly string IntegratedWindowsAuthtracerName = TracerManager.OBROTRO_PREFIX + "IntegratedWindowsAuth";

        /// <summary>
        /// Built-in Tracer.
        /// </summary>
        private static readonly Tracer InternalTracer = TracerManager.GetTracer(IntegratedWindowsAuthtracerName);

        /// <summary>
        /// Gets a Build-in tracer
        /// </summary>
        public static Tracer Tracer
        {
            // Every caller shares the one tracer created at type initialization under the prefixed
            // name. All traces from this module therefore appear under a single tracer name.
            get { return InternalTracer; }
        }
    }
}
