/*
 * Creates one shared Tracer, named with the TracerManager prefix plus ServiceHosting, on first use
 * of the class, and hands it to every caller in the host.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Diagnostics
{
    public static class TraceHelper
    {
        internal static readonly string ServiceHostingTracerName = TracerManager.OBROTRO_PREFIX + "ServiceHosting";
        private static readonly Tracer tracer = TracerManager.GetTracer(ServiceHostingTracerName);
        
        public static Tracer Tracer
        {
            get { return tracer; }
        }
    }
}
