/*
 * Holds the one tracer shared by this component, created once on first use with the tracer
 * manager's prefix plus "GenericApplications".
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.GenericApplications
{
    public static class TraceHelper
    {
        public static Tracer Tracer { get; private set; }

        static TraceHelper()
        {
            Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "GenericApplications");
        }
    }
}
