namespace Obrotro.DeliveryServices.PnaProtocol.Authentication
{
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// TraceHelper provided Tracer component functionality
    /// </summary>
    internal class TraceHelper
    {
        /// <summary>
        /// Name is the shared prefix plus "PnaProtocol.Authentication". Every class here writes
        /// through the one tracer created in the static constructor.
        /// </summary>
        public static readonly string PnaAuthenticationTracer = TracerManager.OBROTRO_PREFIX + "PnaProtocol.Authentication";
    
        /// <summary>
        /// Initializes static members of the <see cref="TraceHelper"/> class.
        /// </summary>
        static TraceHelper()
        {
            Tracer = TracerManager.GetTracer(PnaAuthenticationTracer);
        }

        /// <summary>
        /// Gets the Tracer
        /// </summary>
        internal static Tracer Tracer { get; private set; }    
    
    }
}
