/*
 * Exposes one shared tracer for the subscription store, built once per process.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.SubscriptionsStore.Helpers
{
    public static class SubscriptionsStoreTracer
    {
        public static readonly string SubscriptionsStoreTracerName = TracerManager.OBROTRO_PREFIX + "SubscriptionStore";
        /// <summary>
        /// Static initializers run in textual order, so the name above is set before this call uses
        /// it.
        /// </summary>
        private static readonly Tracer SubscriptionStoreTracer = TracerManager.GetTracer(SubscriptionsStoreTracerName);

        public static Tracer Tracer { get { return SubscriptionStoreTracer; } }
    }
}
