namespace Obrotro.DeliveryServices.SubscriptionsManagement
{
    using Obrotro.DeliveryServices.Diagnostics;

    /// <summary>
    /// Tracer that is used by Subscriptions Management to output its tracing calls.
    /// Defines a TarcerSource that will be used to Trace events on Subscriptions Management.
    /// </summary>
    public static class SubscriptionsManagementTracer
    {
        /// <summary>
        /// Name of tracer to use to get actual instance
        /// </summary>
        public static readonly string SubscriptionsStoreClientTracerName;

        /// <summary>
        /// Tracer that is used by unhosted to output its tracing calls.
        /// </summary>
        private static readonly Tracer SubscriptionManagementTracer;

        /// <summary>
        /// Initializes the <see cref="SubscriptionsManagementTracer" /> class.
        /// </summary>
        static SubscriptionsManagementTracer()
        {
            // The name is built once in the static constructor, so every user of this class shares
            // one tracer instance.
            SubscriptionsStoreClientTracerName = TracerManager.OBROTRO_PREFIX + "SubscriptionsManagement";
            SubscriptionManagementTracer = TracerManager.GetTracer(SubscriptionsStoreClientTracerName);
        }

        /// <summary>
        /// Gets tracer which is provided for SubscriptionsManagement.
        /// </summary>
        public static Tracer Tracer
        {
            // No null check is made; whatever TracerManager.GetTracer returned is handed to every
            // caller.
            get { return SubscriptionManagementTracer; }
        }
    }
}
