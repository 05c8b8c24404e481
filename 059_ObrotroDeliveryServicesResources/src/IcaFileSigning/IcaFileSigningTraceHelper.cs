/*
 * The static constructor builds the tracer once, named with OBROTRO_PREFIX plus "IcaFileSigning",
 * and exposes it read-only.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning
{
    public static class IcaFileSigningTraceHelper
    {
        static IcaFileSigningTraceHelper()
        {
            Tracer =
                TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "IcaFileSigning");
        }

        public static Tracer Tracer { get; private set; }
    }
}
