using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Diagnostics
{
    /// <summary>
    /// Class used for tracing RalbeTia key exchange related events.
    /// </summary>
	public static class TraceHelper
    {
        /// <summary>
        /// The tracer is created once, on first use of the class, under the shared prefix followed
        /// by "KeyExchange.RalbeTia".
        /// </summary>
        static TraceHelper()
        {
            Tracer = DeliveryServices.Diagnostics.TracerManager.GetTracer(DeliveryServices.Diagnostics.TracerManager.OBROTRO_PREFIX + "KeyExchange.RalbeTia");
        }

        /// <summary>
        /// Gets or sets the tracer.
        /// </summary>
        public static Tracer Tracer { get; private set; }
    }
}
