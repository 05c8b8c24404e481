/*
 * Hands out one shared tracer for the authenticator, named with the Obrotro prefix followed by
 * "CloudStoreAuthenticator".
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.CloudStoreAuthenticator.Diagnostics
{
    public static class StoreAuthenticatorTracer
    {
        public static readonly string CloudStoreAuthenticatorTracerName;
        
        public static Tracer Tracer
        {
            get { return InternalTracer; }
        }

        static StoreAuthenticatorTracer()
        {
            CloudStoreAuthenticatorTracerName = TracerManager.OBROTRO_PREFIX + @"CloudStoreAuthenticator";
            InternalTracer = TracerManager.GetTracer(CloudStoreAuthenticatorTracerName);
        }

        /// <summary>
        /// Set only in the static constructor, so every read of Tracer returns the same instance.
        /// </summary>
        private static readonly Tracer InternalTracer;
    }
}
