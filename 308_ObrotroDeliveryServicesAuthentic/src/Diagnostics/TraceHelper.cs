/*
 * Exposes one named tracer for certificate authentication, obtained once from TracerManager using
 * the shared prefix; LogHelper writes its trace lines through it.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.Certificate.Diagnostics
{
    public static class TraceHelper
    {
        #region Constants

        public static readonly string CertificateAuthTracerName = TracerManager.OBROTRO_PREFIX + "CertificateAuthentication";

        #endregion

        #region Data

        private static readonly Tracer InternalTracer = TracerManager.GetTracer(CertificateAuthTracerName);

        #endregion

        #region Static Properties

        public static Tracer Tracer
        {
            get { return InternalTracer; }
        }

        #endregion
    }
}
