/*
 * Shared fixed values for the Service Monitor feature: the instance-data keys read at deploy time,
 * the service host executable and config file names, the Windows service and firewall rule names,
 * and timeouts used when starting, stopping and talking to the service.
 */
using System;

namespace Obrotro.DeliveryServices.ServiceMonitor.FeatureInstance
{
    public class Constants
    {
        public const string ServiceMonitorFeatureId = "1D0E3648-AF99-489B-B728-8447CBA70BEE";

        /// <summary>
        /// Instance-data key for the service's absolute URL, from which the deployer derives the
        /// HTTP.sys prefix, firewall port and config endpoint.
        /// </summary>
        public const string ServiceUrlKey = "ServiceUrl";

        public const string EventSourceKey = "EventSource";

        /// <summary>
        /// Its value goes through Boolean.Parse, so it must read true or false.
        /// </summary>
        public const string StartServiceKey = "StartService";

        public const string ServiceExe = "Obrotro.DeliveryServices.ServiceMonitor.ServiceHost.exe";
        public const string ConfigurationFile = "Obrotro.DeliveryServices.ServiceMonitor.ServiceHost.exe.config";

        /// <summary>
        /// Also forms the per-service account NT SERVICE\ObrotroServiceMonitor used for folder and
        /// URL grants.
        /// </summary>
        public const string WindowsServiceName = "ObrotroServiceMonitor";
        public const string FirewallRuleName = "Obrotro Service Monitor";
        public const string HttpListenerAppName = "SYSTEM";
        public const int ServiceListeningPort = 8000;

        public static readonly TimeSpan OpenTimeout = TimeSpan.FromMinutes(2);
        public static readonly TimeSpan CloseTimeout = TimeSpan.FromMinutes(2);
        public static readonly TimeSpan SendTimeout = TimeSpan.FromMinutes(10);

        /// <summary>
        /// Wait limit handed to StartServiceStep when the service is started after deployment.
        /// </summary>
        public static readonly TimeSpan StartTimeoutPeriod = TimeSpan.FromSeconds(300);
        public static readonly TimeSpan ShutdownTimeoutPeriod = TimeSpan.FromSeconds(30);
    }
}
