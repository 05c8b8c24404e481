using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Features.CloudStore.Service.Helpers
{
    /// <summary>
    /// Class providing access to a tracer object
    /// </summary>
    public class CloudStoreTracer
    {
        /// <summary>
        /// Cloud Store specific Tracer retrieved from TracerManager
        /// </summary>
        public static Tracer Tracer
        {
            get
            {
                return tracer;
            }
        }

        /// <summary>
        /// Full name of Cloud Store tracer.  Used to register tracer level in web.config.
        /// </summary>
        public static readonly string CloudStoreTracerName = TracerManager.OBROTRO_PREFIX + "CloudStore";

        /// <summary>
        /// Created once per AppDomain by static initialisation; the tracer level is controlled by
        /// the web.config entry under CloudStoreTracerName.
        /// </summary>
        private static readonly Tracer tracer = TracerManager.GetTracer(CloudStoreTracerName);
    }
}
