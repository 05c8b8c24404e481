using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Diagnostics
{
    /// <summary>
    /// Provides a central location for trace creation.
    /// This makes trace migration easier -- change this one file and all traces reference the new tracer
    /// </summary>
    public static class TraceHelper
    {
        /// <summary>
        /// The tracer is fetched once per process with the shared prefix plus "FormsProtocol", so
        /// all traces from this assembly share one name.
        /// </summary>
        static TraceHelper()
        {
            Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "FormsProtocol");
        }

        /// <summary>
        /// The Tracer object
        /// </summary>
        public static Tracer Tracer { get; private set; }
    }
}
