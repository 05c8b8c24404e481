/*
 * Holds one tracer for the subscriptions management client. It is created once in the static
 * constructor, under a name made from the shared prefix, and is handed out through the Tracer
 * property.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.SubscriptionsManagement.Client
{
    public static class SubscriptionsManagementClientTracer
    {
        public static readonly string SubscriptionsStoreClientTracerName;

        private static readonly Tracer SubscriptionManagementTracer;

        static SubscriptionsManagementClientTracer()
        {
            SubscriptionsStoreClientTracerName = TracerManager.OBROTRO_PREFIX + "SubscriptionsManagement";
            SubscriptionManagementTracer = TracerManager.GetTracer(SubscriptionsStoreClientTracerName);
        }

        public static Tracer Tracer
        {
            get { return SubscriptionManagementTracer; }
        }
    }
}
