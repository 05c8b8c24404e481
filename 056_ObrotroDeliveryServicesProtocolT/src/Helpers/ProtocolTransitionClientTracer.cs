namespace Obrotro.DeliveryServices.ProtocolTransition.Client.Helpers
{
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    ///     Protocol transition client tracer helper
    /// </summary>
    public static class ProtocolTransitionClientTracer
    {
        internal static readonly string ProtocolTransitionClientTracerName = TracerManager.OBROTRO_PREFIX + "ProtocolTransition.Client";

        private static readonly Tracer tracer = TracerManager.GetTracer(ProtocolTransitionClientTracerName);

        /// <summary>
        ///     Gets the tracer instance.
        /// </summary>
        public static Tracer Tracer
        {
            get { return tracer; }
        }
    }
}
