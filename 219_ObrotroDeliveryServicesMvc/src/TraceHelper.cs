using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Mvc
{
    /// <summary>
    /// The one tracer every class of this library logs through.
    /// </summary>
    public static class TraceHelper
    {
        static TraceHelper()
        {
            Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "Mvc");
        }

        public static Tracer Tracer { get; private set; }
    }
}
