using System.ComponentModel;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.Kerberos.Diagnostics
{
    /// <summary>
    /// Shared tracer for the Kerberos components. Its name carries the common prefix so it can be
    /// enabled together with other tracers that use it.
    /// </summary>
    public static class KerberosTracer
    {
        [Localizable(false)]
        public static readonly string KerberosTracerName = TracerManager.OBROTRO_PREFIX + "Kerberos";

        /// <summary>
        /// Created once when the class is first used, and the same instance is returned afterwards.
        /// </summary>
        private static readonly Tracer InternalTracer = TracerManager.GetTracer(KerberosTracerName);

        public static Tracer Tracer
        {
            get { return InternalTracer; }
        }
    }
}
