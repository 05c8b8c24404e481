/*
 * Exposes one shared tracer for store customization code, created once in the static constructor
 * under the platform prefix plus "StoreCustomization".
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.ResourcesCommon.Customization
{
    public static class ModifierTrace
    {
        static ModifierTrace()
        {
            TracerName = TracerManager.OBROTRO_PREFIX + "StoreCustomization";
            Tracer = TracerManager.GetTracer(TracerName);
        }

        public static readonly string TracerName;

        public static Tracer Tracer { get; private set; }
    }
}
