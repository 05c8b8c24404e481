// Launch timing metrics (EUEM) that a launch collects and writes into the connection file.
// No part holds this class of com.obrotro.wing.util; written from its callers (LaunchSettings, 042, 062).
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.util
{
    public class EuemMetrics
    {
        public const string NAME_RESOLUTION_DURATION = "NameResolutionDuration";
        public const string TICKET_REQUEST_DURATION = "TicketRequestDuration";
        public const string LAUNCH_PAGE_DURATION = "LaunchPageDuration";
        public const string START_SCD_VALUE = "startSCD";
        public const string START_IFDCD_VALUE = "startIFDCD";

        private readonly DateTime start;
        private readonly Dictionary<string, TimeSpan> durations = new Dictionary<string, TimeSpan>();
        private readonly Dictionary<string, long> values = new Dictionary<string, long>();

        public EuemMetrics() : this(SystemTime.Now)
        {
        }

        public EuemMetrics(DateTime metricsStart)
        {
            start = metricsStart;
        }

        public void SetMetricDuration(string name, TimeSpan duration)
        {
            durations[name] = duration;
        }

        /// <summary>Records the time from the metrics start to <paramref name="end"/>.</summary>
        public void EndMetricTiming(string name, DateTime end)
        {
            SetMetricDuration(name, end - start);
        }

        public void SetMetricValue(string name, long value)
        {
            values[name] = value;
        }

        /// <summary>Records a time as milliseconds since the Unix epoch (UTC).</summary>
        public void SetMetricValue(string name, DateTime time)
        {
            SetMetricValue(name, new DateTimeOffset(time).ToUnixTimeMilliseconds());
        }

        public IEnumerable<KeyValuePair<string, TimeSpan>> GetDurationMetrics()
        {
            return durations;
        }

        public IEnumerable<KeyValuePair<string, long>> GetValueMetrics()
        {
            return values;
        }
    }
}
