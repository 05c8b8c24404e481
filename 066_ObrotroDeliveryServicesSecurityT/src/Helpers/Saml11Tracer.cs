namespace Obrotro.DeliveryServices.Security.Tokens.Saml11.Helpers
{
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// The saml 11 tracer.
    /// </summary>
    public static class Saml11Tracer
    {
        #region Static Fields

        /// <summary>
        /// The Saml 11 tracer name.
        /// </summary>
        public static readonly string Saml11TracerName = TracerManager.OBROTRO_PREFIX + "Saml11";

        /// <summary>
        /// The _tracer.
        /// </summary>
        private static readonly Tracer tracer = TracerManager.GetTracer(Saml11TracerName);

        #endregion
        #region Public Properties

        /// <summary>
        /// Gets the tracer.
        /// </summary>
        public static Tracer Tracer
        {
            get
            {
                // A single tracer is resolved once by name when the type is initialised and then
                // shared by every caller in this assembly.
                return tracer;
            }
        }

        #endregion
    }
}
