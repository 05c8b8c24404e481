/*
 * Provides one tracer, obtained once in the static constructor under a name built from
 * TracerManager's prefix, so all claim-specialization code writes to the same trace source.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers
{
    public static class ClaimsSpecializationsTracer
    {
        public static readonly string ClaimsSpecializationsTracerName = TracerManager.OBROTRO_PREFIX + "ClaimSpecializations";
        private static readonly Tracer tracer;

        static ClaimsSpecializationsTracer()
        {
            tracer = TracerManager.GetTracer(ClaimsSpecializationsTracerName);
        }

        public static Tracer Tracer { get { return tracer; } }
    }
}
