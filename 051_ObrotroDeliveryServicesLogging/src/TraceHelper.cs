namespace Obrotro.DeliveryServices.Logging
{
    using System.ComponentModel;
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// Because logging is a low-level service, we have to use custom trace logging rather than the
    ///  Obrotro.DeliveryServices.Diagnostics.Trace class, which uses this service.
    /// </summary>
    public static class TraceHelper
    {
        /// <summary>
        /// The tracer name.
        /// </summary>
        [Localizable(false)]
        public static readonly string TracerName = TracerManager.OBROTRO_PREFIX + "Logging";

        /// <summary>
        /// The delivery services tracer.
        /// </summary>
        private static readonly Tracer LoggingTracer = TracerManager.GetTracer(TracerName);

        /// <summary>
        /// Gets the delivery services tracer.
        /// </summary>
        /// <value>The delivery services tracer.</value>
        public static Tracer Tracer
        {
            // Always returns the same tracer, created once in the static initializer.
            get { return LoggingTracer; }
        }
    }
}
