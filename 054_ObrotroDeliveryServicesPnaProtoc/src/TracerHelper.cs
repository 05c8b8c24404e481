using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.PnaProtocol.Redirect
{
    internal class TracerHelper
    {
        static TracerHelper()
        {
            // Trace output goes under the shared Obrotro prefix with the module name appended.
            Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "PnaProtocol.Redirect");
        }

        /// <summary>
        /// Set once by the static constructor, so every caller shares one tracer.
        /// </summary>
        internal static Tracer Tracer { get; private set; }
    }
}
