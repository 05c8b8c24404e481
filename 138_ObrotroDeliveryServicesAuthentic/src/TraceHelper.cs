/*
 * Provides the single tracer, named with the TracerManager prefix plus ExplicitCore, that this
 * subsystem's classes share.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core
{
    public static class TraceHelper
    {
        static TraceHelper()
        {
            Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "ExplicitCore");
        }

        public static Tracer Tracer { get; private set; }
    }
}
