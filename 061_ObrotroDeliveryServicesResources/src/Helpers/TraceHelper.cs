using Obrotro.DeliveryServices.Diagnostics;
namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    /// <summary>
    /// This class provides a tracer used to do all logging for MVC.
    /// </summary>
    public static class TraceHelper
    {
        /// <summary>
        /// The <see cref="Tracer"/> instance to use for logging.
        /// </summary>
        public static Tracer Tracer { get; private set; }

        /// <summary>
        /// The tracer is created once per process, and all helpers that read TraceHelper.Tracer
        /// share it.
        /// </summary>
        static TraceHelper()
        {
            Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "ResourcesCommonWeb");
        }
    }
}
