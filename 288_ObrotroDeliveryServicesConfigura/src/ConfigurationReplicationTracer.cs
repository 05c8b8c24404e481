using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.ConfigurationReplication
{
    /// <summary>
    /// Utilites for working with the Tracer class.
    /// </summary>
    public class ConfigurationReplicationTracer
    {
        /// <summary>
        /// The configuration Replcation tracer name.
        /// </summary>
        internal static readonly string RegistrationManagerTracerName = TracerManager.OBROTRO_PREFIX + "ConfigurationReplication";
        /// <summary>
        /// Assigned once in the static constructor. Field initializers run first, so
        /// RegistrationManagerTracerName is set before GetTracer is called.
        /// </summary>
        private static readonly Tracer tracer;

        /// <summary>
        /// Initializes static members of the <see cref="ConfigurationReplicationTracer"/> class.
        /// </summary>
        static ConfigurationReplicationTracer()
        {
            tracer = TracerManager.GetTracer(RegistrationManagerTracerName);
        }

        /// <summary>
        /// Gets the Tracer instance.
        /// </summary>
        /// <value>The tracer.</value>
        public static Tracer Tracer
        {
            // Every caller shares this one instance.
            get { return tracer; }
        }
    }
}
