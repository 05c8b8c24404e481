/*
 * Sends usage events to Application Insights through one shared client. The first GetInstance call
 * builds that client with a server telemetry channel and fills in its context: a SHA-256 hash of
 * the local host name as user id, a new session GUID and the OS version. TrackEvent turns a data
 * point into a single metric or a single text property and sends it only while both CEIP switches
 * are on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.WindowsServer.TelemetryChannel;
using ScoutUtil.Utils.Common;

namespace ScoutUtil.Utils.UsageCollection
{
    public class AzureTelemetryClient
    {
        private static readonly string AzureInstrumentationKey = "YOUR_INSTRUMENTATION_KEY";

        private readonly TelemetryClient mTelemetryClient;

        private static AzureTelemetryClient mInstance;

        /// <summary>
        /// Creates the instance on the first call and returns the same one afterwards.
        /// </summary>
        public static AzureTelemetryClient GetInstance()
        {
            if (mInstance == null)
            {
                mInstance = new AzureTelemetryClient();
            }
            return mInstance;
        }

        private AzureTelemetryClient()
        {
            mTelemetryClient = new TelemetryClient(new TelemetryConfiguration()
            {
                InstrumentationKey = AzureInstrumentationKey,
                TelemetryChannel = new ServerTelemetryChannel(),
            });

            // Stays empty when the host name lookup fails.
            mTelemetryClient.Context.User.Id  = GetFullHostNameHashResult();
            mTelemetryClient.Context.Session.Id = Guid.NewGuid().ToString();
            mTelemetryClient.Context.Device.OperatingSystem = Environment.OSVersion.ToString();
        }

        public void TrackEvent(AzureTelemetryDataPoint value)
        {
            if (PropertyType.METRIC.Equals(value.Type))
            {
                IDictionary<string, double> metrics = new Dictionary<string, double>();
                metrics.Add(value.PropertyName, Convert.ToDouble(value.PropertyValue));
                TrackEvent(value.EventName, null, metrics);
            }
            else
            {
                IDictionary<string, string> properties = new Dictionary<string, string>();
                properties.Add(value.PropertyName, Convert.ToString(value.PropertyValue));
                TrackEvent(value.EventName, properties, null);
            }
        }

        /// <summary>
        /// The consent check runs for each event, so nothing is sent while either switch is off.
        /// </summary>
        private void TrackEvent(string key, IDictionary<string, string> properties = null, IDictionary<string, double> metrics = null)
        {
            if (IsHealthCheckCEIPEnabled())
            {
                mTelemetryClient.TrackEvent(key, properties, metrics);
            }
        }
        /// <summary>
        /// Lowercase hex of the SHA-256 digest of the UTF-8 bytes, always 64 characters.
        /// </summary>
        private string GetSHA256(string value)
        {
            using (SHA256 sha256hash = SHA256.Create())
            {
                return string.Concat(sha256hash.ComputeHash(Encoding.UTF8.GetBytes(value)).Select(item => item.ToString("x2")));
            }
        }
        private string GetFullHostNameHashResult()
        {
            string hostName = string.Empty;
            try
            {
                hostName = Dns.GetHostEntry("LocalHost").HostName;
                hostName = GetSHA256(hostName);
            }
            catch (Exception e)
            {
                Logging.Error("Failed to get full host name with exception" + e.Message);
            }
            return hostName;
        }

        private bool IsHealthCheckCEIPEnabled()
        {
            // A missing "healthCheckCEIP" entry counts as enabled.
            bool isCommandEnabled = AppConfig.getBoolValue("healthCheckCEIP", true);
            return Telemetry.CeipConfiguration.IsCeipEnabled && isCommandEnabled;
        }
    }
}
