namespace Obrotro.DeliveryServices.WingImpl.Adaptors
{
    /// <summary>
    /// The Trace helper class that provides tracers for diagnosing in Wing code base.
    /// </summary>
    public static class WingTraceHelper
    {
        /// <summary>
        /// The Wing tracer name
        /// </summary>
        private static readonly string WING_CORE_TRACER_NAME;

        /// <summary>
        /// The static constructor, calling this to initialize all the traces.
        /// </summary>
        static WingTraceHelper()
        {
            // Assigned first in the constructor because every GetTracer call below builds its name
            // from it; earlier it would still be null.
            WING_CORE_TRACER_NAME = Diagnostics.TracerManager.OBROTRO_PREFIX + "Wing";

            // Initialize all public tracers
            Tracer = Diagnostics.TracerManager.GetTracer(WING_CORE_TRACER_NAME);
            // Each child name is the core name plus a dotted suffix, e.g. the prefix followed by
            // "Wing.Launch".
            LaunchTracer = Diagnostics.TracerManager.GetTracer(WING_CORE_TRACER_NAME + ".Launch");
            LoggingTracer = Diagnostics.TracerManager.GetTracer(WING_CORE_TRACER_NAME + ".Logging");
            NetworkTracer = Diagnostics.TracerManager.GetTracer(WING_CORE_TRACER_NAME + ".Network");
            SocketPoolTracer = Diagnostics.TracerManager.GetTracer(WING_CORE_TRACER_NAME + ".SocketPool");
            // The tracer is looked up as "...Wing.RadeRequestValidation", so configuration must
            // use that name, not the property name.
            RadeValidation = Diagnostics.TracerManager.GetTracer(WING_CORE_TRACER_NAME + ".RadeRequestValidation");
        }

        #region All of the supported Tracers defined here for Wing

        /// <summary>
        /// The General Wing core tracer, to trace the general info.
        /// </summary>
        public static Diagnostics.Tracer Tracer { get; private set; }

        /// <summary>
        /// For tracing the launching related info.
        /// </summary>
        public static Diagnostics.Tracer LaunchTracer { get; private set; }

        /// <summary>
        /// For tracing the loging related info.
        /// </summary>
        public static Diagnostics.Tracer LoggingTracer { get; private set; }

        /// <summary>
        /// For tracing the network related info.
        /// </summary>
        public static Diagnostics.Tracer NetworkTracer { get; private set; }

        /// <summary>
        /// For tracing the Scoket Pool related information.
        /// </summary>
        public static Diagnostics.Tracer SocketPoolTracer { get; private set; }

        /// <summary>
        /// For tracing the RADE request validation related information.
        /// </summary>
        public static Diagnostics.Tracer RadeValidation { get; private set; }

        #endregion

    }
}
