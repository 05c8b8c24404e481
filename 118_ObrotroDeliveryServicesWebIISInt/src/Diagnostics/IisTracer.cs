/*
 * Holds the single tracer for IIS work, named with the shared prefix plus IIS and fetched once
 * when the class initializes; every caller shares it.
 */
using Tracer = Obrotro.DeliveryServices.Diagnostics.Tracer;
using TracerManager = Obrotro.DeliveryServices.Diagnostics.TracerManager;

namespace Obrotro.DeliveryServices.Web.IISInterfaces.Diagnostics
{
    public static class IisTracer
    {
        public static readonly string IisTracerName = TracerManager.OBROTRO_PREFIX + "IIS";

        private static readonly Tracer tracer = TracerManager.GetTracer(IisTracerName);

        public static Tracer Tracer
        {
            get { return tracer; }
        }

    }
}
