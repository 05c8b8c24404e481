using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.Services.Framework.Diagnostics
{
    /// <summary>
    /// The authentication service's tracer, shared by its controllers, managers and protocols.
    /// </summary>
    public static class AuthTracer
    {
        public static readonly string AuthTracerName = TracerManager.OBROTRO_PREFIX + "AuthenticationServices";

        private static readonly Tracer InternalTracer = TracerManager.GetTracer(AuthTracerName);

        public static Tracer Tracer
        {
            get { return InternalTracer; }
        }
    }
}
