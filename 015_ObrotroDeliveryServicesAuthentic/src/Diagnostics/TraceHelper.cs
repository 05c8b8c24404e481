/*
 * Gives the authentication code one shared tracer, fetched once in the static constructor under
 * the common prefix plus "MireTorAuthentication".
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.MireTor.Diagnostics
{
    public static class TraceHelper
    {
        public static readonly string MireTorAuthTracerName = TracerManager.OBROTRO_PREFIX + "MireTorAuthentication";
        private static readonly global::Obrotro.DeliveryServices.Diagnostics.Tracer InternalTracer;

        static TraceHelper()
        {
            InternalTracer = TracerManager.GetTracer(MireTorAuthTracerName);
        }

        public static global::Obrotro.DeliveryServices.Diagnostics.Tracer Tracer { get { return InternalTracer; } }
    }
}
