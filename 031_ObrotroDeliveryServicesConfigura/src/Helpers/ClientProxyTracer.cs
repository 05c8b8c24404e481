/*
 * Provides one shared tracer for the client proxy code, looked up once by name when the class is
 * first used.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Helpers
{
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// Client proxy tracer helper
    /// </summary>
    public class ClientProxyTracer
    {
        /// <summary>
        /// Static initializers run in textual order, so this name must stay above the tracer field,
        /// which reads it during initialization.
        /// </summary>
        internal static readonly string RegistrationManagerTracerName = TracerManager.OBROTRO_PREFIX + "ConfigurationReplication.ClientProxy";

        private static readonly Tracer tracer = TracerManager.GetTracer(ClientProxyTracer.RegistrationManagerTracerName);

        /// <summary>
        /// Gets the tracer instance.
        /// </summary>
        public static Tracer Tracer
        {
            get { return ClientProxyTracer.tracer; }
        }
    }
}
