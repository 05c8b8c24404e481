namespace Obrotro.DeliveryServices.ClusterService.ClientProxy
{
    using System.ComponentModel;

    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>   A wrapper for Tracer. </summary>
    [Localizable(false)]
    public static class Logger
    {
        #region Static Fields

        /// <summary>   The tracer for logging this module. </summary>
        private static readonly Tracer Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "ClusterService.ClientProxy");
        #endregion

        #region Methods

        /// <summary>   Trace an error message. </summary>
        ///
        /// <param name="msg">  The message. </param>
        /// <param name="args"> A variable-length parameters list containing arguments. </param>
        public static void TraceError(string msg, params object[] args)
        {
            // Each wrapper forwards the format string and its arguments unchanged to the tracer of
            // this module.
            Tracer.WriteError(msg, args);
        }

        /// <summary>   Trace an info message. </summary>
        ///
        /// <param name="msg">  The message. </param>
        /// <param name="args"> A variable-length parameters list containing arguments. </param>
        public static void TraceInfo(string msg, params object[] args)
        {
            // Messages go to the tracer named with this module's suffix, so they can be filtered
            // separately from other modules.
            Tracer.WriteInformation(msg, args);
        }

        /// <summary>   Trace a verbose message. </summary>
        ///
        /// <param name="msg">  The message. </param>
        /// <param name="args"> A variable-length parameters list containing arguments. </param>
        public static void TraceVerbose(string msg, params object[] args)
        {
            // Used for proxy setup and close traces, which carry hostnames and timeouts.
            Tracer.WriteVerbose(msg, args);
        }

        /// <summary>   Trace a warning message. </summary>
        ///
        /// <param name="msg">  The message. </param>
        /// <param name="args"> A variable-length parameters list containing arguments. </param>
        public static void TraceWarning(string msg, params object[] args)
        {
            // Used when a proxy fails to close and has to be aborted.
            Tracer.WriteWarning(msg, args);
        }
        #endregion
    }
}
