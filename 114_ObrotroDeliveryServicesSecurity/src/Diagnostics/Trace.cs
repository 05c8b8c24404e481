namespace Obrotro.DeliveryServices.Security.Diagnostics
{
    /// <summary>
    /// Provides a static tracer for the Security classes.
    /// </summary>
    public static class Trace
    {
        #region Tracer

        /// <summary>
        /// The tracer name is the shared Obrotro prefix followed by "Security".
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        public static readonly string SecurityTracerName = Obrotro.DeliveryServices.Diagnostics.TracerManager.OBROTRO_PREFIX + "Security";

        /// <summary>
        /// The tracer
        /// </summary>
        readonly static Obrotro.DeliveryServices.Diagnostics.Tracer tracer = Obrotro.DeliveryServices.Diagnostics.TracerManager.GetTracer(SecurityTracerName);


        /// <summary>
        /// Gets the tracer for the Security classes.
        /// </summary>
        public static Obrotro.DeliveryServices.Diagnostics.Tracer Tracer
        {
            // One tracer, resolved when the type initializes, shared by every class in this
            // library.
            get { return tracer; }
        }

        #endregion Tracer

    }
}
