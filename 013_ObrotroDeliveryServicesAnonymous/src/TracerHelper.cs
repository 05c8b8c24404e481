/*
 * Creates one shared tracer, named with the shared prefix plus "AnonymousStore", in the static
 * constructor so that other classes can reuse it.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.AnonymousStore.Web
{
    public class TracerHelper
    {
        internal static Tracer Tracer { get; private set; }

        static TracerHelper()
        {
            Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "AnonymousStore");
        }
    }
}
