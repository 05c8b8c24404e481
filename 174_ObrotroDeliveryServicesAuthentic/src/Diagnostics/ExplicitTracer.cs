/*
 * Exposes one shared tracer whose name is the common prefix plus Explicit.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Diagnostics;
using JetBrains.Annotations;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Diagnostics
{
    [PublicAPI]
    public static class ExplicitTracer
    {
        [Localizable(false)]
        public static readonly string ExplicitTracerName = TracerManager.OBROTRO_PREFIX + "Explicit";

        /// <summary>
        /// Static initializers run in textual order, so ExplicitTracerName must stay above this
        /// line or GetTracer would receive null.
        /// </summary>
        private static readonly Tracer InternalTracer = TracerManager.GetTracer(ExplicitTracerName);

        public static Tracer Tracer
        {
            get { return InternalTracer; }
        }
    }
}
