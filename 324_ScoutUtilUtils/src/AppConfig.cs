using System;
using System.Configuration;

namespace ScoutUtil.Utils
{
    /// <summary>
    /// The settings of the running program, kept in the appSettings of its .exe.config. A key that
    /// is missing, empty or not of the asked type gives the caller's default. setValue writes the
    /// key back to the same file.
    /// </summary>
    public static class AppConfig
    {
        public const string fullyGAToggleKey = "EnableScoutTelemetry";
        public const bool defaultfullyGAToggleValue = false;
        public const string gaTrackIdKey = "gaTrackId";
        public const string prodGATrackID = "UA-00000000-1";

        public const string enableAutoFixKey = "enableAutoFix";
        public const bool defaultEanbleAutoFix = false;
        public const string obrotroCloudDevCustomerToggle = "obrotroCloudDevCustomer";
        public const bool defaultObrotroCloudDevCustomerToggle = false;
        public const string healthCheckLicenseServerToggleKey = "healthCheckLicenseServer";
        public const bool defaultHealthCheckLicenseServerToggleValue = true;
        public const string healthCheckStoreFrontToggleKey = "healthCheckStoreFront";
        public const bool defaultHealthCheckStoreFrontToggleValue = true;
        public const string autoUpdateHealthCheckToggleKey = "autoUpdateHealthCheck";
        public const bool defaultAutoUpdateHealthCheckToggleValue = true;
        public const string showHealthCheckOnlyToggleKey = "showHealthCheckOnly";
        public const bool defaultShowHealthCheckOnlyToggleValue = false;

        public const string cdnURLKey = "cdnURL";
        public const string defaultcdnURL = "https://diagfiles.obrotro.com/";
        public const string helpURLKey = "helpURL";
        public const string defaultHelpURL = "https://support.vendor.example/article/CTX130147";
        public const string defaultCloudHealthCheckHelpURL = "http://docs.obrotro.com/en-us/obrotro-virtual-apps-desktops/";
        public const string feedbackURLKey = "feedbackURL";
        public const string defaultFeedbackURL = "https://support.vendor.example/feedback";
        public const string defaultCloudHealthCheckFeedbackURL = "https://support.vendor.example/feedback";
        public const string bulkImportHelpURLKey = "bulkImportHelpURL";
        public const string defaultBulkImportHelpURL = "https://support.vendor.example/article/CTX130147";
        public const string defaultCloudHealthCheckBulkImportHelpURL = "http://docs.obrotro.com/en-us/obrotro-virtual-apps-desktops/";

        /// <summary>
        /// The Linux VDA telemetry service answers on the service port; a connection to the wakeup
        /// port starts it.
        /// </summary>
        public static int LinuxVDATelemetryServicePort => getIntValue("linuxVDATelemetryServicePort", 7502);
        public static int LinuxVDATelemetryWakeupPort => getIntValue("linuxVDATelemetryWakeupPort", 7503);

        /// <summary>
        /// True when the program is set up as the cloud health check, that is to show health
        /// checks only.
        /// </summary>
        public static bool ServeCloudHealthCheck => getBoolValue(showHealthCheckOnlyToggleKey, defaultShowHealthCheckOnlyToggleValue);

        public static string getValue(string key, string defaultValue)
        {
            var value = ConfigurationManager.AppSettings[key];
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }

        public static bool getBoolValue(string key, bool defaultValue)
        {
            return bool.TryParse(getValue(key, null), out bool value) ? value : defaultValue;
        }

        public static int getIntValue(string key, int defaultValue)
        {
            return int.TryParse(getValue(key, null), out int value) ? value : defaultValue;
        }

        public static void setValue(string key, string value)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (config.AppSettings.Settings[key] == null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            else
            {
                config.AppSettings.Settings[key].Value = value;
            }
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
