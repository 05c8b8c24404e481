/*
 * Holds one shared tracer for this library, fetched once from TracerManager.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Helpers
{
    using Obrotro.DeliveryServices.Diagnostics;

    public static class JwtTracer
    {
        public static readonly string JwtTracerName = TracerManager.OBROTRO_PREFIX + "Tokens.Jwt";
        /// <summary>
        /// Field initialisers run before this body, so JwtTracerName is already set.
        /// </summary>
        static JwtTracer()
        {
            Tracer = TracerManager.GetTracer(JwtTracerName);
        }

        public static Tracer Tracer { get; }
    }
}
