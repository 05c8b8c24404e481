/*
 * Reads the sync timing and process priority from the application's appSettings. The two intervals
 * fall back to defaults when an entry is missing or unparsable; the priority is parsed
 * case-insensitively with no fallback.
 */
using System;
using System.Diagnostics;
using System.Collections.Specialized;
using Obrotro.DeliveryServices.Diagnostics;
using System.Configuration;

namespace Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.BL
{
    public class ConfigSyncSettings
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        public TimeSpan InitialSyncDelay { get; set; }

        public TimeSpan SyncInterval { get; set; }

        public ProcessPriorityClass Priority { get; set; }

        public static ConfigSyncSettings ReadFromConfig()
        {
            NameValueCollection settings = ConfigurationManager.AppSettings;
            var result = new ConfigSyncSettings
            {
                InitialSyncDelay = ReadTimeSpanAppSetting(settings, "InitialSyncDelay", TimeSpan.FromMinutes(1)),
                SyncInterval = ReadTimeSpanAppSetting(settings, "SyncInterval", TimeSpan.FromMinutes(5)),
                Priority = (ProcessPriorityClass)Enum.Parse(typeof(ProcessPriorityClass), settings.Get("ProcessPriority"), true)
            };

		    return result;
        }

        private static TimeSpan ReadTimeSpanAppSetting(NameValueCollection settings, string name, TimeSpan defaultValue )
        {
            var valueStr = settings.Get(name);

            TimeSpan value;
            // A missing entry becomes an empty string, which fails TryParse and uses the default;
            // "00:02:00" gives two minutes, and "abc" gives the default.
            if (!TimeSpan.TryParse(valueStr ?? "", out value))
            {
                value = defaultValue;
            }

            Tracer.WriteVerbose("ConfigSyncSettings setting {0} to {1} (config entry:{2})", name, value,valueStr);

            return value;
        }
    }
}
