/*
 * Gives this assembly one shared tracer, created once in the static constructor under the
 * assembly's prefixed name.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    using Diagnostics;

    internal class TraceHelper
    {
        static TraceHelper()
        {
            Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "PnaProtocol.Resources");
        }

        internal static Tracer Tracer { get; private set; }
    }
}
