using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.GallaVik
{
    public static class TraceHelper
    {
        public static readonly string GallaVikTracerName = TracerManager.OBROTRO_PREFIX + "GallaVikAuthentication";

        private static readonly Tracer InternalTracer = TracerManager.GetTracer(GallaVikTracerName);

        public static Tracer Tracer { get { return InternalTracer; } }
    }
}
