using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.FederatedAuthenticationService.VdaLogonDataProvider.Diagnostics
{
    /// <summary>
    /// The tracer is created once, in the static constructor, under the OBROTRO_PREFIX-based name,
    /// and every caller shares that one instance.
    /// </summary>
    public static class TraceHelper
    {
        public static readonly string FasLogonDataTracerName = TracerManager.OBROTRO_PREFIX + "FederatedAuthenticationService.LogonDataProvider";

        private static readonly Tracer InternalTracer;

        static TraceHelper()
        {
            InternalTracer = TracerManager.GetTracer(FasLogonDataTracerName);
        }

        public static Tracer Tracer
        {
            get
            {
                return InternalTracer;
            }
        }
    }
}
