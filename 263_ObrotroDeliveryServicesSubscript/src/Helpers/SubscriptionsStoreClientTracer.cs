using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Client.Helpers
{
  /// <summary>
  /// Container for Subscriptions Store clients debug tracing information.
  /// </summary>
  public static class SubscriptionsStoreClientTracer
  {
    /// <summary>
    /// The name is built from the shared prefix so that this tracer can be enabled separately by
    /// configuration.
    /// </summary>
    public static readonly string SubscriptionsStoreClientTracerName = TracerManager.OBROTRO_PREFIX + "SubscriptionStore.Client"; // Full name of a clients debug tracer

    /// <summary>
    /// Resolved once per process and shared by all client instances.
    /// </summary>
    private static readonly Tracer SubscriptionsStoreTracer = TracerManager.GetTracer(SubscriptionsStoreClientTracerName); // Tracer object

    /// <summary>
    /// Clients debug tracer
    /// </summary>
    public static Tracer Tracer
    {
      get { return SubscriptionsStoreTracer; }
    }
  }
}
