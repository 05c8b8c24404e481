using System.ComponentModel;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.DataStore.Helpers
{
    /// <summary>
    /// Holds the one shared tracer of the DataStore code.
    /// </summary>
    public class DataStoreTracer
    {
        [Localizable(false)]
        public static readonly string DataStoreTracerName = TracerManager.OBROTRO_PREFIX + "DataStore";

        private static readonly Tracer tracer = TracerManager.GetTracer(DataStoreTracerName);

        public static Tracer Tracer
        {
            get { return tracer; }
        }
    }
}
