/*
 * Creates one shared tracer for SAML configuration diagnostics, named with TracerManager's prefix,
 * and exposes it through a read-only property.
 */
namespace Obrotro.DeliveryServices.Authentication.Saml20.Configuration.Diagnostics
{
    using System.ComponentModel;
    using Obrotro.DeliveryServices.Diagnostics;

    public static class SamlConfigurationTracer
    {
        [Localizable(false)] 
        public static readonly string SamlConfigurationTracerName = TracerManager.OBROTRO_PREFIX + "SAML20.Configuration";

        /// <summary>
        /// Static initializers run in text order, so the name above is already set when this lookup
        /// reads it.
        /// </summary>
        private static readonly Tracer InternalTracer = TracerManager.GetTracer(SamlConfigurationTracerName);
        public static Tracer Tracer { get { return InternalTracer; } }
    }
}
