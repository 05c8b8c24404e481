/*
 * Creates the module's tracer once, when the type is first used, under the shared prefix plus
 * "HttpBasicAuthentication", and returns that same instance on every access.
 */
using System.Diagnostics;

using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.HttpBasic.Diagnostics
{
    public static class TraceHelper
    {
        public static readonly string HttpBasicAuthtracerName = TracerManager.OBROTRO_PREFIX + "HttpBasicAuthentication";
        private static readonly Tracer InternalTracer = TracerManager.GetTracer(HttpBasicAuthtracerName);
        public static Tracer Tracer
        {
            [DebuggerStepThrough]
            get
            {
                return InternalTracer;
            }
        }
    }
}
