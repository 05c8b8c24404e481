/*
 * Holds the one tracer that the persistent dictionary logger writes through, fetched once from the
 * tracer manager under a prefixed name.
 */
namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Diagnostics
{
    using System;
    using Obrotro.DeliveryServices.Diagnostics;

    public static class PersistentDictionaryTracer
    {
        internal static readonly String PersistentDictionaryTracerName = TracerManager.OBROTRO_PREFIX + "PersistentDictionary";

        /// <summary>
        /// Declared after the name it uses, because static field initializers run in textual order.
        /// </summary>
        private static readonly Tracer tracer = TracerManager.GetTracer(PersistentDictionaryTracerName);

        public static Tracer Tracer
        {
            get
            {
                return PersistentDictionaryTracer.tracer;
            }
        }
    }
}
