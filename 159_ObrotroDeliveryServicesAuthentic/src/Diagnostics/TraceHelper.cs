/*
 * Holds one Tracer, fetched once from TracerManager by name and shared by every caller through a
 * static property.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.Forms.Template.Diagnostics
{
    public static class TraceHelper
    {
        /// <summary>
        /// The tracer name is OBROTRO_PREFIX followed by "FormsEngine".
        /// </summary>
        private static readonly string TracerName = TracerManager.OBROTRO_PREFIX + "FormsEngine";

        public static Tracer Tracer { get; private set; }

        static TraceHelper()
        {
            // The static constructor runs after the TracerName initializer, so the prefixed name
            // is already built when the tracer is looked up.
            Tracer = TracerManager.GetTracer(TracerName);
        }
    }
}
