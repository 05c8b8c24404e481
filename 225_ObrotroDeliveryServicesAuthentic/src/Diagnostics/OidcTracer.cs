using System.ComponentModel;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.OpenIDConnect.Diagnostics
{
    /// <summary>
    /// Tracer for OpenID Connect.
    /// </summary>
    public static class OidcTracer
    {
        /// <summary>
        /// Tracer name.
        /// </summary>
        [Localizable(false)]
        public static readonly string OidcTracerName = TracerManager.OBROTRO_PREFIX + "OpenIDConnect";

        /// <summary>
        /// Returns the internal operating tracer.
        /// </summary>
        private static readonly Tracer InternalTracer = TracerManager.GetTracer(OidcTracerName);

        /// <summary>
        /// Returns the tracer instance this proxy is wrapping.
        /// </summary>
        public static Tracer Tracer
        {
            // The tracer is obtained once, at type initialization, and the same instance is always
            // returned.
            get { return InternalTracer; }
        }
    }
}
