using System.ComponentModel;

namespace Obrotro.DeliveryServices.Diagnostics
{
    /// <summary>
    /// Registry point for cloud diagnostic tracing within all StoreFront Cloud binaries.
    /// </summary>
    public static class CloudTraceHelper
    {
        /// <summary>
        /// Gets the tracer instance used throughout to trace instrumentation points during login.
        /// </summary>
        public static Tracer Tracer { get; }

        /// <summary>
        /// Gets the tracer name unique identifier.
        /// </summary>
        [Localizable(false)]
        public static readonly string TracerName;

        /// <summary>
        /// Initializes static members of the <see cref="CloudTraceHelper"/> class.
        /// </summary>
        static CloudTraceHelper()
        {
            // The tracer name is the shared prefix followed by "CloudTracing".
            TracerName = TracerManager.OBROTRO_PREFIX + "CloudTracing";
            // Getting the tracer from TracerManager registers it there, so it is configured along
            // with the others.
            Tracer = TracerManager.GetTracer(TracerName);
        }
    }
}
