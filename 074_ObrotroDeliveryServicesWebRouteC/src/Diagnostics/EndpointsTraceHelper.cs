/*
 * Holds one Tracer for endpoint code, fetched once in the static constructor under OBROTRO_PREFIX
 * plus "Endpoints".
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Web.Route.Configuration.Diagnostics
{
    public static class EndpointsTraceHelper
    {
        static EndpointsTraceHelper()
        {
            Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "Endpoints");
        }

        public static Tracer Tracer { get; private set; }
    }
}
