/*
 * Chooses the UI strings, help and feedback links, and log file name from one of two sets,
 * depending on which mode is active. SetBrandings copies resource strings into the static
 * properties based on GlobalContext.IsCloudHealthCheck, so it must run before UI code reads them;
 * until then every property is null. Each URL getter reads a single configuration key and falls
 * back to a default for the current mode. The log path is the exception: it follows a
 * configuration toggle, not the global flag.
 */
namespace ScoutUtil.Utils.HealthCheck
{
    /// <summary>
    /// Customize UI based on Global Context
    /// </summary>
    public static class HealthCheckBrandingUtil
    {
        #region branding texts

        public static string MainBannerTitle { get; set; }
        public static string WindowsTitle { get; set; }
        public static string TelemetrySettingsSubTitle { get; set; }
        public static string StatusPing { get; set; }
        public static string StatusPS { get; set; }

        #endregion

        /// <summary>
        /// Fills all five properties in one pass. Calling it again after the mode flag changes
        /// switches every text together. Both windows and banner titles get the same resource.
        /// </summary>
        public static void SetBrandings()
        {
            if (GlobalContext.IsCloudHealthCheck)
            {
                WindowsTitle = Properties.Resources.ObrotroCloudHealthCheck;
                MainBannerTitle = Properties.Resources.ObrotroCloudHealthCheck;
                TelemetrySettingsSubTitle = Properties.Resources.TelemetrySetting_SubTitle_CloudHealthCheck;
                StatusPing = Properties.Resources.RowStatusPing_CloudHealthCheck;
                StatusPS = Properties.Resources.RowStatusPS_CloudHealthCheck;
            }
            else
            {
                WindowsTitle = Properties.Resources.ObrotroScout;
                MainBannerTitle = Properties.Resources.ObrotroScout;
                TelemetrySettingsSubTitle = Properties.Resources.TelemetrySetting_SubTitle;
                StatusPing = Properties.Resources.RowStatusPing;
                StatusPS = Properties.Resources.RowStatusPS;
            }
        }

        /// <summary>
        /// The same config key serves both modes, so a configured value overrides the mode-specific
        /// default in either mode.
        /// </summary>
        public static string GetHelpURL()
        {
            if (GlobalContext.IsCloudHealthCheck)
            {
                return AppConfig.getValue(AppConfig.helpURLKey, AppConfig.defaultCloudHealthCheckHelpURL);
            }
            else
            {
                return AppConfig.getValue(AppConfig.helpURLKey, AppConfig.defaultHelpURL);
            }
        }

        public static string GetFeedbackURL()
        {
            if (GlobalContext.IsCloudHealthCheck)
            {
                return AppConfig.getValue(AppConfig.feedbackURLKey, AppConfig.defaultCloudHealthCheckFeedbackURL);
            }
            else
            {
                return AppConfig.getValue(AppConfig.feedbackURLKey, AppConfig.defaultFeedbackURL);
            }
        }

        public static string GetBulkImportHelpURL()
        {
            if (GlobalContext.IsCloudHealthCheck)
            {
                return AppConfig.getValue(AppConfig.bulkImportHelpURLKey, AppConfig.defaultCloudHealthCheckBulkImportHelpURL);
            }
            else
            {
                return AppConfig.getValue(AppConfig.bulkImportHelpURLKey, AppConfig.defaultBulkImportHelpURL);
            }
        }

        /// <summary>
        /// Chooses the file name from the health-check-only toggle. In cloud mode with the toggle
        /// off, logging still goes to ScoutUI.log under the same folder.
        /// </summary>
        public static string GetLogPath()
        {
            if (AppConfig.getBoolValue(AppConfig.showHealthCheckOnlyToggleKey, AppConfig.defaultShowHealthCheckOnlyToggleValue))
            {
                return HealthCheckConstants.HealthCheckLogPath + @"\CloudHealthCheck.log";
            }
            else
            {
                return HealthCheckConstants.HealthCheckLogPath + @"\ScoutUI.log";
            }
        }
    }
}
