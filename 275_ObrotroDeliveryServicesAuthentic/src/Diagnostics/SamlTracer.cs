namespace Obrotro.DeliveryServices.Authentication.Saml20.Diagnostics
{
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    ///  Provides the tracer instance for SAML Authentication.
    /// </summary>
    public class SamlTracer
    {
        /// <summary>
        /// SAML authentication tracer name constant.
        /// </summary>
        public static readonly string SamlTracerName = TracerManager.OBROTRO_PREFIX + "SAML20";

        /// <summary>
        /// SAML authentication tracer instance.
        /// </summary>
        private static readonly Tracer tracer = TracerManager.GetTracer(SamlTracerName);

        /// <summary>
        /// Gets the tracer instance.
        /// </summary>
        public static Tracer Tracer
        {
            // One tracer is shared by the whole SAML module, created once when the type first
            // loads and named with the common prefix plus SAML20.
            get { return tracer; }
        }
    }
}
