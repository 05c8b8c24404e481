/*
 * Holds one shared Tracer for this configuration library, created when the class is first used and
 * named with TracerManager's prefix plus a fixed suffix.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.Wcf.Configuration.Helpers
{
    public class WcfConfigurationTracer
    {
        [ Localizable(false)]
        public static readonly string WcfConfigurationTracerName = TracerManager.OBROTRO_PREFIX + "Wcf.Configuration";

        private static readonly Tracer tracer = TracerManager.GetTracer(WcfConfigurationTracerName);

        public static Tracer Tracer
        {
            get { return tracer; }
        }
    }
}
