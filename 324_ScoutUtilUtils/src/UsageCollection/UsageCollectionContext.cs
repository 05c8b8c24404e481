using System;
using Microsoft.ApplicationInsights;

namespace ScoutUtil.Utils.UsageCollection
{
    /// <summary>
    /// Collects usage data (CEIP) for the application.
    ///     Please do not change the values.
    /// </summary>
    public static class UsageCollectionContext
    {
        #region Constants

        private const string CD1_InstallationType = "cd1";
        private const string CD2_OS = "cd2";
        private const string CD3_HardwareSpec = "cd3";
        // Analysis Check Result
        private const string CD9_CheckResult = "cd9";
        /// <summary>
        /// Event category, action and custom-dimension names are sent verbatim as event fields, so
        /// renaming any of them splits the reported data from earlier data.
        /// </summary>
        private const string EC_HEART_BEAT = "HeartBeat";
        private const string EC_SYSTEM = "System";
        private const string EC_HEALTH_CHECK = "HealthCheck";
        private const string EC_CHECK_ALERTS = "CheckAlerts";
        private const string EC_COLLECT_LOG = "CollectLog";
        private const string EC_SCHEDULE = "Schedule";
        private const string EC_TRACE_REPRODUCE = "TraceReproduce";
        private const string EA_APP_LAUNCH = "AppLaunch";
        private const string EA_ELEMENT_CLICK = "ElementClick";
        private const string EA_MACHINE_COUNT = "MachineCount";
        private const string EA_CHECK_STATUS = "CheckStatus";
        private const string EA_MACHINE_TYPE = "MachineType";
        private const string EA_OPTION = "Option";
        private const string EA_TRIGGER_TIME = "TriggerTime";
        private const string EA_FAILURE = "Failure";
        private const string EA_EXECUTIONTIME = "ExecutionTime";
        private const string EA_SCHEDULE_RATIO = "ScheduleRatio";
        public const string EL_CHECKEXECUTION = "CheckExecution";
        public const string EL_DETECTMACHINELIST = "DetectMachineList";
        public const string EL_RETRIEVECLOUDVDALIST = "RetrieveCloudVdaList";
        private const string EA_TRIGGER_REPEAT_AFTER = "RepeatAfter";
        /// <summary>
        /// Values reported as cd9 by OnHealthCheckStatus; callers pass one of these three.
        /// </summary>
        public const int CHECK_STATUS_FAILURE = 0;
        public const int CHECK_STATUS_SUCCESS = 1;
        public const int CHECK_STATUS_NA = 2;
        // UI Element
        public const string UI_SAVE_LOCALLY = "SaveLocally";
        public const string UI_DATA_MASKED = "DataMaskingEnabled";
        public const string UI_ADD_MACHINE = "AddMachine";
        public const string UI_FIND_MACHINE = "FindMachine";
        public const string UI_IMPORT_MACHINE = "ImportMachine";
        public const string UI_FILTER_MACHINE = "FilterMachine";
        public const string UI_COLLECT_TAB = "CollectTab";
        public const string UI_DISABLE_AUTO_FIX = "AutoFixDisabled";
        public const string UI_TRACE_REPRODUCE_TAB = "TraceReproduceTab";
        public const string UI_SCHEDULE_TAB = "ScheduleTab";
        public const string UI_HEALTH_CHECK_TAB = "HealthCheckTab";
        public const string UI_WITH_PROXY = "WithProxy";
        public const string UI_SETTINGS = "Settings";
        public const string UI_HELP = "Help";
        public const string UI_UPDATE = "ChcUpdate";
        // allow users to attach the bundle to existing cases
        public const string UI_ATTACH_CASE = "AttachCase";
        public const string UI_FEEDBACK = "Feedback";
        // Scout Schedule
        public const string UI_CHC_SCHEDULE_REPORT = "ScheduleReport";

        public const string UI_CHC_SCHEDULE_BUTTON = "ScheduleButton";

        public const string UI_CHC_SCHEDULE_SETTINGS = "ScheduleSetting";
        // Data Masking
        public const string UI_DATAMASKING_REVIEW_PREVIOUS_RESULT = "DataMaskingReviewPreviousResult";

        public const string UI_DATAMASKING_MASK_EVENT_LOG = "DataMaskingMaskEventLog";

        public const string UI_DATAMASKING_CREATE_MERGED_FILE = "DataMaskingCreateMergedFile";

        public const string UI_DATAMASKING_CUSTOMIZE_RULE = "DataMaskingCustomizeRule";
        public const string UI_UPLOAD_OBROTRO_CREDENTIAL = "UploadWithObrotroCredential";
        public const string UI_UPLOAD_OBROTRO_CLOUD_CREDENTIAL = "UploadWithObrotroCloudCredential";
        // Job status
        public const string UI_STOP_COLLECT = "StopCollect";
        public const string UI_STOP_TRACE_REPRODUCE = "StopTraceReproduce";
        public const string UI_STOP_HEALTH_CHECK = "StopHealthCheck";
        // Others
        public const string UI_RETRIEVE_MACHINE_FAILED = "RetrieveVdaListFailed";

        // Schedule
        public const string UI_SCHEDULE_OUT_TO_EVENT_LOG = "ScheduleOutToEventLog";

        public const string UI_SCHEDULE_CUSTOM_TRIGGER = "ScheduleCustomTrigger";

        // Products
        public const string SCOUT_APPLICATION = "Scout";
        public const string CHC_APPLICATION = "CHC";
        public const string HEALTH_CHECK_CLI = "HealthCheckCLI";
        
        // CLI
        private const string HEALTH_CHECK_CLI_SOURCE_NAME = "SourceName";
        private const string HEALTH_CHECK_CLI_TIMING = "Timing";


        #endregion

        /// <summary>
        /// CEIP Ceip Collector
        /// </summary>
        public static ICeipCollector CeipCollector { get; set; }

        /// <summary>
        /// Determine if it's appropriate to collect GA data.
        /// </summary>
        public static bool FullyGAEnabled { get; set; }

        /// <summary>
        /// Determine if it's production environment.
        /// </summary>
        public static bool IsGAProd { get; set; }

        /// <summary>
        /// Create a ceip collector.
        /// This function initializes CEIP collector according to configurations.
        /// </summary>
        /// <param name="appName">Application Name. Please refer to SCOUT_APPLICATION and CHC_APPLICATION.</param>
        /// <param name="appVersion">Application Version.</param>
        public static void InitCeipCollector(string appName, string appVersion)
        {
            // Determine if GA data collection is enabled.
            FullyGAEnabled = AppConfig.getBoolValue(AppConfig.fullyGAToggleKey, AppConfig.defaultfullyGAToggleValue);

            // Determine if the specified configuration can be used.
            var gaTrackId = AppConfig.getValue(AppConfig.gaTrackIdKey, AppConfig.prodGATrackID);
            // determine if it's prod build
            if (gaTrackId != AppConfig.prodGATrackID)
            {
                // Any track id other than the production one marks a non-production build, which
                // routes events to the null provider.
                IsGAProd = false;
            }
            else
            {
                IsGAProd = true;
            }

            // Select a proper CEIP provider.
            if (FullyGAEnabled && IsGAProd) // only collect data in fully GA
            {
                // Events are forwarded only when the full-GA toggle is on and the production id is
                // used; every other combination gets NullCeipProvider.
                CeipCollector = new CeipGAProvider(gaTrackId, appName, appVersion, Common.CommonUtil.GetMachineUUID());
            }
            else
            {
                if (!FullyGAEnabled)
                {
                    Common.Logging.Debug("No GA upload");
                }
                // A null provider is still built so that CeipCollector is never null after init
                // and callers need not check it.
                CeipCollector = new NullCeipProvider(gaTrackId, appName, appVersion, Common.CommonUtil.GetMachineUUID());
            }

            Common.Logging.Debug($"Init CEIP collector with ProdEnv={IsGAProd} ");
        }

        /// <summary>
        /// Write tracking event based on the specified parameters.
        /// </summary>
        /// <param name="eventCategory">Event category. If it's System category, eventLabel is Element Name.</param>
        /// <param name="eventAction">Event action.</param>
        /// <param name="eventLabel">Event label.</param>
        /// <param name="eventValue">Event value.</param>
        /// <param name="customKeyValPairSepByAmp">Additional information encoded as a string key-value pairs seperated by '&'.</param>
        private static void TrackCeipEvent(string eventCategory, string eventAction, string eventLabel = null,
            string eventValue = null, string customKeyValPairSepByAmp = null)
        {
            // make sure there is at least one collector.
            if (CeipCollector == null)
            {
                // Fallback for events raised before InitCeipCollector: a null provider with
                // placeholder name and version keeps tracking calls from throwing.
                CeipCollector = new NullCeipProvider("DEBUG", "DEBUG", "0.0.0.0", Common.CommonUtil.GetMachineUUID());
            }

            // customKeyValPairSepByAmp is passed on as one '&'-joined string, e.g.
            // "cd2=Win10&cd3=8GB"; a value containing '&' or '=' would break the pairing.
            CeipCollector.TrackCeipEvent(eventCategory, eventAction, eventLabel, eventValue, customKeyValPairSepByAmp);
        }

        /// <summary>
        /// Collect CEIP on closed.
        /// </summary>
        public static void OnClose()
        {
            // Unlike TrackCeipEvent this does not create a fallback, so it throws
            // NullReferenceException if no event was tracked and InitCeipCollector never ran.
            CeipCollector.Close();
        }

        #region Sample methods

        /// <summary>
        /// Track CEIP on heart beat.
        /// </summary>
        /// <param name="installationType">Installation Type.</param>
        /// <param name="osInfo">OS info.</param>
        /// <param name="hardwareSpec">Hardware info.</param>
        public static void OnHeartBeat(string installationType, string osInfo = "", string hardwareSpec = "")
        {
            // Empty osInfo or hardwareSpec still emit their keys, e.g. "cd1=X&cd2=&cd3=".
            TrackCeipEvent(
                EC_HEART_BEAT, EA_APP_LAUNCH, null, null,
                $"{CD1_InstallationType}={installationType}&" +
                $"{CD2_OS}={osInfo}&" +
                $"{CD3_HardwareSpec}={hardwareSpec}");
        }

        /// <summary>
        /// Track CEIP on source name.
        /// </summary>
        /// <param name="sourceName">Source name used.</param>
        public static void OnSourceName(string sourceName)
        {
            TrackCeipEvent(HEALTH_CHECK_CLI, HEALTH_CHECK_CLI_SOURCE_NAME, sourceName);
        }

        /// <summary>
        /// Track a parameter used in Health Check CLI.
        /// </summary>
        /// <param name="parameterName">Parameter used when running HealthCheckCLI.</param>
        /// <param name="parameterValue">the parameter value</param> 
        public static void OnParameterUsed(string parameterName, string parameterValue)
        {
            TrackCeipEvent(HEALTH_CHECK_CLI, parameterName, parameterValue);
        }

        /// <summary>
        /// Track the execution time spent in Health Check CLI.
        /// </summary>
        /// <param name="statusCode">the status code when running HealthCheckCLI.</param>
        /// <param name="totalSeconds">Time spent on health check, unit: seconds.</param>
        public static void OnHealthCheckCliExecutionTime(string statusCode, double totalSeconds)
        {
            // Seconds are rounded to a whole number before sending, e.g. 12.6 becomes "13";
            // Math.Round uses banker's rounding, so 2.5 becomes "2".
            TrackCeipEvent(HEALTH_CHECK_CLI, HEALTH_CHECK_CLI_TIMING, statusCode,
                Math.Round(totalSeconds).ToString());
        }

        /// <summary>
        /// Track CEIP when user clicks on a UI element.
        /// </summary>
        /// <param name="uiElementName">Element name.</param>
        public static void OnElementClick(string uiElementName)
        {
            TrackCeipEvent(EC_SYSTEM, EA_ELEMENT_CLICK, uiElementName);
        }

        /// <summary>
        /// Track CEIP for machine count reporting.
        /// </summary>
        /// <param name="machineType">Type of a machine.</param>
        /// <param name="os">OS info.</param>
        /// <param name="hardwareSpec">Hardware info.</param>
        public static void OnMachineCount(string machineType, string os = null, string hardwareSpec = null)
        {
            // A null os or hardwareSpec interpolates as an empty value, giving "cd2=&cd3=".
            string customKeyValPairSepByAmp = $"{CD2_OS}={os}&{CD3_HardwareSpec}={hardwareSpec}";

            // Each call counts one machine; the value is always "1" so counts add up per machine
            // type.
            TrackCeipEvent(EC_SYSTEM, EA_MACHINE_COUNT, machineType, "1", customKeyValPairSepByAmp);
        }

        /// <summary>
        /// Track CEIP when a health check item is executed.
        /// </summary>
        /// <param name="checkName">Check item name.</param>
        /// <param name="checkStatus">Result for a health check.</param>
        public static void OnHealthCheckStatus(string checkName, int checkStatus)
        {
            // checkStatus is written as its integer, e.g. CHECK_STATUS_NA gives "cd9=2".
            var customKeyValPairSepByAmp = $"{CD9_CheckResult}={checkStatus}";

            TrackCeipEvent(EC_HEALTH_CHECK, EA_CHECK_STATUS, checkName, null, customKeyValPairSepByAmp);
        }

        /// <summary>
        /// Track CEIP when an alert is detected by health check.
        /// </summary>
        /// <param name="checkName">Check item name.</param>
        /// <param name="alertName">Alert name. The identifier should be fixed for a specified alert.</param>
        public static void OnHealthCheckAlerts(string checkName, string alertName)
        {
            // The check name is used as the event action and the alert name as the label here, not
            // a fixed action constant.
            TrackCeipEvent(EC_CHECK_ALERTS, checkName, alertName);
        }

        /// <summary>
        /// Track CEIP on health check execution time.
        /// </summary>
        /// <param name="elName">Element name.</param>
        /// <param name="totalSeconds">Time spent on health check, unit: seconds.</param>
        public static void OnHealthCheckExecutionTime(string elName, double totalSeconds)
        {
            TrackCeipEvent(EC_HEALTH_CHECK, EA_EXECUTIONTIME, elName, Math.Round(totalSeconds).ToString());
        }

        /// <summary>
        /// Track CEIP when collect logs is finished.
        /// </summary>
        /// <param name="targetMachineType">VDA, DDC, etc.</param>
        /// <param name="machineCount">Machine count.</param>
        public static void OnCollectLog(string targetMachineType, int machineCount = 0)
        {
            TrackCeipEvent(EC_COLLECT_LOG, EA_MACHINE_TYPE, targetMachineType, machineCount.ToString());
        }

        /// <summary>
        /// Track CEIP when failed to colleting logs.
        /// </summary>
        public static void OnCollectLogFailure()
        {
            TrackCeipEvent(EC_COLLECT_LOG, EA_FAILURE);
        }

        public static void OnScheduleOption(string frequency)
        {
            TrackCeipEvent(EC_SCHEDULE, EA_OPTION, frequency);
        }

        public static void OnScheduleTriggerTime(string triggerTime)
        {
            TrackCeipEvent(EC_SCHEDULE, EA_TRIGGER_TIME, triggerTime);
        }

        public static void OnScheduleMachineRatio(double ratio)
        {
            // ratio.ToString() uses the current culture, so the decimal separator depends on the
            // machine locale.
            TrackCeipEvent(EC_SCHEDULE, EA_SCHEDULE_RATIO, ratio.ToString());
        }

        public static void OnScheduleRepeatAfter(string hour)
        {
            TrackCeipEvent(EC_SCHEDULE, EA_TRIGGER_REPEAT_AFTER, hour);
        }

        public static void OnTraceReproduce(bool isTrace = true)
        {
            if (isTrace)
                TrackCeipEvent(EC_TRACE_REPRODUCE, EA_OPTION, "trace");
            else
                TrackCeipEvent(EC_TRACE_REPRODUCE, EA_OPTION, "reproduce");
        }

        public static void OnTraceReproduceFailure()
        {
            TrackCeipEvent(EC_TRACE_REPRODUCE, EA_FAILURE);
        }

        /// <summary>
        /// Sends one alert event per alert in every machine report of a serialized TerminalResult.
        /// </summary>
        public static void parseJsonAlerts(string json)
        {
            var result = Newtonsoft.Json.JsonConvert.DeserializeObject<TerminalResult>(json);
            // A null result, MachineReports or Alerts list throws here; nothing is caught in this
            // method.
            foreach (MachineReport m in result.MachineReports)
                foreach (TerminalAlert t in m.Alerts)
                {
                    Common.Logging.Debug("Find alert in result: " + t.IssueKey);
                    // assuming this alert has only one check name
                    OnHealthCheckAlerts(t.CheckNames[0], t.IssueKey);
                }
        }

        #endregion
    }
}
