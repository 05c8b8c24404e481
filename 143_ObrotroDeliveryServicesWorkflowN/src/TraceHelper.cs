/*
 * Creates one shared tracer for this workflow code the first time TraceHelper is used.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Workflow.NFuse
{
    internal class TraceHelper
    {
        static TraceHelper()
        {
            Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "Workflow.NFuse");
        }

        internal static Tracer Tracer { get; private set; }
    }
}
