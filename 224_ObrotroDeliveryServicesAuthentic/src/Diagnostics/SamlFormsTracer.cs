namespace Obrotro.DeliveryServices.Authentication.Saml20.Forms.Diagnostics
{
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// Contains the tracer used by all SAML forms classes to define the context of tracing.
    /// </summary>
    public static class SamlFormsTracer
    {
        /// <summary>
        /// Static field that determines what tracer should be used by all SAML forms classes.
        /// We are hardcoding this value now since it will only be used for SAML and is therefore
        /// a specilized trace.
        /// </summary>
        public static readonly string HttpBasicAuthtracerName = TracerManager.OBROTRO_PREFIX + "SamlForms";

        /// <summary>
        /// Static tracer used for all SAML related objects.
        /// </summary>
        private static readonly Tracer InternalTracer = TracerManager.GetTracer(HttpBasicAuthtracerName);

        /// <summary>
        /// Static tracer property for usage by class definitions for SAML.
        /// </summary>
        public static Tracer Tracer
        {
            // Every SAML forms class shares one tracer, created once when the class is first used,
            // under the prefix followed by "SamlForms".
            get
            {
                return InternalTracer;
            }
        }
    }
}
