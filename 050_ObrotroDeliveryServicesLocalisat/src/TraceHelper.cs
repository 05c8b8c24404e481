/*
 * Creates the localisation tracer once, in the static constructor, under the shared tracer name
 * prefix.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Localisation
{
    public static class TraceHelper
    {

        static TraceHelper()
        {
            Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "Localisation");
        }

        public static Tracer Tracer { get; private set; }
    }
}
