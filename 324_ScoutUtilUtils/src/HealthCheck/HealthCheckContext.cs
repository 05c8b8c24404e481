/*
 * Keeps process-wide health-check state in static members: feature toggles, the machines selected
 * for checking, a cache of broker hosts and the schedule settings. The license-server, StoreFront
 * and CDN values are read from AppConfig once, at type initialization, and can't change after
 * that. The auto-update toggle is read again each time GetAutoUpdateHealthCheckToggle is called.
 */
using System;
using System.Collections.Generic;
using ScoutUtil.Models;
using ScoutUtil.Utils.Common;

namespace ScoutUtil.Utils.HealthCheck
{
    public static class HealthCheckContext
    {
        private static readonly bool healthCheckLicenseServerEnabled = AppConfig.getBoolValue(AppConfig.healthCheckLicenseServerToggleKey, AppConfig.defaultHealthCheckLicenseServerToggleValue);

        public static bool HealthCheckEnabled { get; set; }
        public static DateTime HealthCheckStartTime { get; set; }
        public static DateTime HealthCheckEndTime { get; set; }
        public static bool HealthCheckLicenseServerEnabled { get { return healthCheckLicenseServerEnabled; } }
        public static List<RowHealthCheckReviewData> SelectedHealthCheckMachines { get; set; } = new List<RowHealthCheckReviewData>();
        public static Dictionary<string, BrokerServiceHost> BrokerServiceDict { get; private set; } = new Dictionary<string, BrokerServiceHost>();

        private static readonly bool healthCheckStoreFrontEnabled = AppConfig.getBoolValue(AppConfig.healthCheckStoreFrontToggleKey, AppConfig.defaultHealthCheckStoreFrontToggleValue);
        public static bool HealthCheckStoreFrontEnabled { get { return healthCheckStoreFrontEnabled; } }

        private static readonly string cdnURL = AppConfig.getValue(AppConfig.cdnURLKey, AppConfig.defaultcdnURL);
        public static string CDNURL { get { return cdnURL; } }

        public static bool AutoUpdateHealthCheckEnabled { get; set; }

        /// <summary>
        /// Returns null for a null or empty FQDN. Otherwise the FQDN is trimmed and lowercased, so
        /// " A.x.com" and "a.x.com" share one entry. FillServiceType runs only when a host is first
        /// cached, and later calls return that same object.
        /// </summary>
        public static BrokerServiceHost GetBroker(string fqdn)
        {
            if (string.IsNullOrEmpty(fqdn))
            {
                return null;
            }

            fqdn = fqdn.Trim().ToLower();
            if (!BrokerServiceDict.ContainsKey(fqdn))
            {
                var broker = new BrokerServiceHost() { FQDN = fqdn };
                broker.FillServiceType();
                BrokerServiceDict.Add(fqdn, broker);
            }

            return BrokerServiceDict[fqdn];
        }

        public static void GetAutoUpdateHealthCheckToggle()
        {
            AutoUpdateHealthCheckEnabled = AppConfig.getBoolValue(AppConfig.autoUpdateHealthCheckToggleKey, AppConfig.defaultAutoUpdateHealthCheckToggleValue);
        }

        /// <summary>
        /// Replaces only the selected-machine list; the broker cache, the toggles and the schedule
        /// settings keep their values.
        /// </summary>
        public static void Reset()
        {
            SelectedHealthCheckMachines = new List<RowHealthCheckReviewData>();
        }

        /// <summary>
        /// Replaces the defaults below with whatever HealthCheckScheduleUtil.GetSettingsFromFile
        /// returns when called with null.
        /// </summary>
        public static void LoadScheduleSettings()
        {
            ChcScheduleSettings = HealthCheckScheduleUtil.GetSettingsFromFile(null);
        }

        /// <summary>
        /// These defaults stay in effect until LoadScheduleSettings runs; only this class can
        /// replace the object.
        /// </summary>
        public static HealthCheckScheduleSettings ChcScheduleSettings { get; private set; } = new HealthCheckScheduleSettings() { HourIndex = 3, RepeatAfter = 2, IsOutputEventLogChecked = true };
    }
}
