/*
 * Reads the CEIP switches and timing settings from one local-machine registry key, falling back to
 * built-in defaults when the key or a value is missing, and stores the last collection time back
 * there. Every property reopens the key on each access, so a registry change takes effect on the
 * next read. Timing values are in seconds.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;

namespace Telemetry
{
    public class CeipConfiguration
    {
        public const string CeipConfigKey = @"Software\Obrotro\Telemetry\Ceip";
        /// <summary>
        /// A value is returned only if its stored type is exactly T; a DWORD comes back as int, so
        /// an integer setting stored as a string such as "5" falls back to defValue.
        /// </summary>
        private static T GetCeipSetting<T>(string name, T defValue)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(CeipConfigKey);
            if (key != null)
            {
                object val = key.GetValue(name);
                key.Close();
                if (val is T) return (T)(val);
            }
            return defValue;
        }

        /// <summary>
        /// CEIP feature master switch
        /// </summary>
        public static bool IsCeipEnabled
        {
            get { return GetCeipSetting<int>("Enabled", 1) != 0; }
        }

        /// <summary>
        /// Feature switch for AOT streaming
        /// </summary>
        public static bool IsStreamingEnabled
        {
            get { return GetCeipSetting<int>("Streaming", 0) != 0; }
        }

        /// <summary>
        /// Feature switch for AOT concurrency
        /// </summary>
        public static bool IsParallelCollection
        {
            get { return GetCeipSetting<int>("ParallelCollection", 1) != 0; }
        }

        public static bool IsDebugMode
        {
            get { return GetCeipSetting<int>("Debug", 0) != 0; }
        }

        /// <summary>
        /// Write log if debug mode is enabled
        /// </summary>
        /// <param name="s"></param>
        public static void DebugWrite(string s)
        {
            if(IsDebugMode)
                EventLogger.logger.WriteEntry(s, EventLogEntryType.Information);
        }

        /// <summary>
        /// CEIP collection interval in seconds
        /// </summary>
        public static int CollectionInterval
        {
            get
            {
                // The default is 7 days, 604800 seconds; Math.Max keeps the interval at least 1
                // second even if the registry holds 0 or a negative number.
                return Math.Max(GetCeipSetting<int>("CollectionInterval", (int)TimeSpan.FromDays(7).TotalSeconds), 1);
            }
        }

        public static int CollectionIntervalRandom
        {
            get
            {
                // Clamped to at least 1 because GracefulPeriod passes it to Random.Next, whose
                // upper bound must not be negative; the default is 6 hours, 21600 seconds.
                return Math.Max(GetCeipSetting<int>("CollectionIntervalRandom", (int)TimeSpan.FromHours(6).TotalSeconds), 1);
            }
        }

        /// <summary>
        /// Period between installation and the first CEIP collection
        /// </summary>
        public static int GracefulPeriod
        {
            get
            {
                // Without a registry value the default is 7 days plus a fresh random jitter below
                // CollectionIntervalRandom, so with default settings it lies between 604800 and
                // 626399 seconds and differs on each read.
                return GetCeipSetting<int>("GracePeriod"
                    , (int)TimeSpan.FromDays(7).TotalSeconds + new Random().Next(CollectionIntervalRandom));
            }
        }

        public static DateTime LastCollectionTime
        {
            get
            {
                string dateString = GetCeipSetting<string>("LastCollectionTime", null);
                if (string.IsNullOrEmpty(dateString))
                    return DateTime.MinValue;
                return DateTime.Parse(dateString, null, DateTimeStyles.RoundtripKind);
            }
            set
            {
                var key = Registry.LocalMachine.OpenSubKey(CeipConfigKey, true);
                if (key != null)
                {
                    // Written in the sortable pattern yyyy-MM-ddTHH:mm:ss plus a literal Z, so the
                    // getter's RoundtripKind parse returns a UTC value; nothing is written when
                    // the key is missing.
                    key.SetValue("LastCollectionTime", value.ToString("s", System.Globalization.CultureInfo.InvariantCulture) + "Z");
                }
            }
        }

        public static DateTime InstallationTime
        {
            get
            {
                string dateString = GetCeipSetting<string>("InstallationTime", null);
                if (string.IsNullOrEmpty(dateString))
                    return DateTime.MinValue;

                return DateTime.Parse(dateString, null, DateTimeStyles.RoundtripKind);
            }
        }




    }
}
