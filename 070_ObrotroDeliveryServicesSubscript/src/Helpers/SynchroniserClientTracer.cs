/*
 * Exposes one shared tracer for the subscriptions synchroniser client. It is fetched from
 * TracerManager once, when the class is first used, under the framework prefix followed by this
 * client's suffix.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client.Helpers
{
    /// <summary>
    /// The SynchroniserClientTracer-Class.
    /// </summary>
    public static class SynchroniserClientTracer
    {
        public static readonly string SubscriptionsSynchroniserClientTracerName = TracerManager.OBROTRO_PREFIX + "SubscriptionsSynchroniser.Client";

        /// <summary>
        /// Callers reach this single instance through the Tracer property, so every use logs under
        /// the same name.
        /// </summary>
        private static readonly Tracer SubscriptionsSynchroniserTracer = TracerManager.GetTracer(SubscriptionsSynchroniserClientTracerName);

        /// <summary>
        /// Gets the tracer.
        /// </summary>
        /// <value>
        /// The tracer.
        /// </value>
        public static Tracer Tracer
        {
            get { return SubscriptionsSynchroniserTracer; }
        }
    }
}
