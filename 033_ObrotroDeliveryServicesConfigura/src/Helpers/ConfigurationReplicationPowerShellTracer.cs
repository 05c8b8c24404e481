/*
 * Gives the PowerShell replication code one shared tracer.
 */
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Helpers
{
    public class ConfigurationReplicationPowerShellTracer
    {
        
        /// <summary>
        /// Declared above the tracer field because static initializers run in text order, so the
        /// name is set before GetTracer reads it.
        /// </summary>
        internal static readonly string RegistrationManagerTracerName =
            TracerManager.OBROTRO_PREFIX + "ConfigurationReplication.PowerShell";

        private static readonly Tracer tracer = TracerManager.GetTracer(RegistrationManagerTracerName);

        public static Tracer Tracer
        {
            get { return tracer; }
        }
    }
}
