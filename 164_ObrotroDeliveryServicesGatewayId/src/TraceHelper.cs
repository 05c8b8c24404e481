/*
 * Provides the single tracer, created once in the static constructor, that GatewayDetector and
 * GatewayLogger write to.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.GatewayIdentification
{
    public static class TraceHelper
    {
        static TraceHelper()
        {
            Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "GatewayIdentification");
        }

        public static Tracer Tracer { get; private set; }
    }
}
