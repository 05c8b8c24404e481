/*
 * Exposes a single tracer for the synchroniser. It is looked up once, by a name made from the
 * TracerManager prefix and "SubscriptionsSynchroniser".
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers
{
    [Localizable(false)]
    public static class SubscriptionsSynchroniserTracer
    {
        public static readonly string SubscriptionsSynchroniserTracerName = TracerManager.OBROTRO_PREFIX + "SubscriptionsSynchroniser";
        /// <summary>
        /// Static field initialisers run in textual order. This is why the name above is already
        /// set when GetTracer uses it.
        /// </summary>
        static readonly Tracer SubscriptionSynchroniserTracer = TracerManager.GetTracer(SubscriptionsSynchroniserTracerName);

        public static Tracer Tracer
        {
            get { return SubscriptionSynchroniserTracer; }
        }
    }
}
