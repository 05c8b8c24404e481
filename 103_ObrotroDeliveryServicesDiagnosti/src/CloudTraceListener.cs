/*
 * Trace listener that sends TraceEvent calls to a BufferedCloudWriter for batched HTTP upload
 * instead of writing text. The writer is created on the first event by EnsureInitialized, which
 * combines the listener's configured attributes, two registry values, the installer's product
 * version and the host's first IPv4 address. Write and WriteLine do nothing. Only the three
 * overridden TraceEvent overloads and TraceCloudEvent reach the cloud; other base TraceListener
 * calls that output through Write or WriteLine are discarded.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;

namespace Obrotro.DeliveryServices.Diagnostics
{
    public class CloudTraceListener : TraceListener
    {
        private const string CloudEventSource = "Obrotro Default Log";

        private BufferedCloudWriter cloudWriter;
        /// <summary>
        /// Lower bound for the batch size; any smaller or missing value is raised to this.
        /// </summary>
        private const int MinimumTracesPerRequest = 1;
        /// <summary>
        /// Lower bound in milliseconds for the flush timer; missing or smaller values are raised to
        /// 10000.
        /// </summary>
        private const long MinumumFlushInterval = 10000;

        /// <summary>
        /// Indicates if the listener has been initialized with its configuration and the cloud writer has been created
        /// from this listener state.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// The argument is accepted but unused. All settings are read later from Attributes.
        /// </summary>
        public CloudTraceListener(string baseFileName)
        {
        }

        #region Insure Initialzed

        /// <summary>
        /// Runs once per listener. Until the first event, no writer exists and no timer is running.
        /// </summary>
        private void EnsureInitialized()
        {
            if (this.initialized)
            {
                return;
            }

            string shardId = string.Empty;
            string deploymentName = string.Empty;
            string productVersion = string.Empty;

            const string cloudRegistryPath = @"SOFTWARE\Obrotro\Config";
            // If the key is missing, the result is an empty string. If the key exists without the
            // value, the result is "<unknown>". A registry error gives an empty string plus an
            // event log entry.
            shardId = GetCloudRegistryValue(cloudRegistryPath, "ShardId");
            deploymentName = GetCloudRegistryValue(cloudRegistryPath, "DeploymentName");

            // Interpolation turns a null property value into an empty string.
            productVersion = $"{Obrotro.DeliveryServices.CoreUtilities.StoreFrontRegistry.GetMetaInstallerProperty("ProductVersion")}";

            // Argument order must match the BufferedCloudWriter constructor. Absent string
            // attributes arrive as null.
            this.cloudWriter = new BufferedCloudWriter(
                                    GetStringAttribute(CustomTracingParameters.ServiceTypeAttributeName),      
                                    GetStringAttribute(CustomTracingParameters.CloudProviderAttributeName),    
                                    GetStringAttribute(CustomTracingParameters.EndPointUrlAttributeName),      
                                    GetStringAttribute(CustomTracingParameters.AuthTokenAttributeName),        
                                    this.GetValidFlushInterval(),       
                                    this.GetValidTracesPerRequest(),    
                                    shardId,
                                    GetIpAddress(),
                                    deploymentName,
                                    productVersion);

            this.initialized = true;
        }

        private static string GetCloudRegistryValue(string subkey, string valueName)
        {
            string registryValue = string.Empty;
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subkey))
                {
                    if (key != null)
                    {
                        registryValue = ((string)key.GetValue(valueName)) ?? "<unknown>";
                    }
                }
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(
                        CloudEventSource,
                        $"BufferedCloudWriter: An error occurred while initialising registry values. {e}",
                        EventLogEntryType.Error);
            }

            return registryValue;
        }

        private static string GetIpAddress()
        {
            // DNS failures are not caught here and propagate out of the first tracing call.
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            // With no IPv4 address, FirstOrDefault gives null and Convert.ToString returns an
            // empty string.
            string hostIpAddress = Convert.ToString(host.AddressList.FirstOrDefault(address => address.AddressFamily == AddressFamily.InterNetwork));
            return hostIpAddress;
        }

        public override void Write(string message)
        { 
        }

        public override void WriteLine(string message)
        { 
        }

        #endregion

        /// <summary>
        /// Declares which configuration attribute names this listener accepts; see
        /// CustomTracingParameters.
        /// </summary>
        protected override string[] GetSupportedAttributes()
        {
            return CustomTracingParameters.GetParameters();
        }

        public override void TraceEvent(
            TraceEventCache eventCache, string source, TraceEventType eventType, int id)
        {
            EnsureInitialized();
            // This overload carries no text, so an empty message is buffered.
            cloudWriter.AddToTraceBuffer(eventType, string.Empty);
        }

        public override void TraceEvent(
            TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            EnsureInitialized();
            // A null args array is replaced by an empty one so a format string without
            // placeholders still formats.
            cloudWriter.AddToTraceBuffer(eventType, string.Format(format, args != null ? args : new object[] { }));
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            EnsureInitialized();
            cloudWriter.AddToTraceBuffer(eventType, message);
        }

        /// <summary>
        /// Entry point for direct callers. The source and id are ignored, as in the overrides.
        /// </summary>
        public void TraceCloudEvent(
            string source, TraceEventType eventType, int id, string message)
        {
            EnsureInitialized();
            cloudWriter.AddToTraceBuffer(eventType, message);
        }

        private long GetValidFlushInterval()
        {
            long flushInterval = this.GetLongAttribute(CustomTracingParameters.FlushIntervalAttributeName);
            // Example: a missing attribute (0) or 5000 becomes 10000, while 30000 stays 30000.
            return flushInterval < MinumumFlushInterval ? MinumumFlushInterval : flushInterval;
        }

        private long GetValidTracesPerRequest()
        {
            var tracesPerRequest = this.GetLongAttribute(CustomTracingParameters.TracesPerRequestAttributeName);
            // Example: 0 or -5 becomes 1, so every event is sent in its own request.
            return tracesPerRequest < MinimumTracesPerRequest ? MinimumTracesPerRequest : tracesPerRequest;
        }

        private string GetStringAttribute(string name)
        {
            try
            {
                // A whitespace-only value is trimmed to an empty string rather than null.
                return string.IsNullOrEmpty(Attributes[name]) ? null : Attributes[name].Trim();
            }
            catch
            {
                return null;
            }
        }

        private long GetLongAttribute(string name)
        {
            try
            {
                // NumberStyles.Any with the invariant culture accepts input like "15,000" as
                // 15000. Empty or unparsable text yields 0, which the callers raise to their
                // minimums.
                string value = Attributes[name];
                if (string.IsNullOrEmpty(value))
                {
                    return 0;
                }

                long integerAttribute;
                return long.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out integerAttribute)
                            ? integerAttribute
                            : 0;
            }
            catch
            {
                return 0;
            }
        }
    }
}
