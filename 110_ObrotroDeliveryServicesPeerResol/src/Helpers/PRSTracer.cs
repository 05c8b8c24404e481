using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.PeerResolutionService.Helpers
{
    /// <summary>
    /// Provides the tracer of the peer resolution service.
    /// </summary>
    public static class PRSTracer
    {
        public static readonly Tracer Tracer = TracerManager.GetTracer(TracerManager.OBROTRO_PREFIX + "PeerResolutionService");
    }
}
