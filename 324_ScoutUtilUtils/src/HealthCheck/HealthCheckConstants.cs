/*
 * Holds the fixed values the health-check code shares: folder and file locations, command-line
 * parameter names and defaults, scheduled-task names and numeric result codes. The readonly fields
 * are computed once, at type initialization. The properties rebuild their paths on every read.
 * Script version folders live under HealthCheckScriptPath and machine report folders under
 * HealthCheckDataPath. The bundle folder sits beside the running assembly and is removed once its
 * zip has been unpacked.
 */
using System;
using System.IO;
using Environment = System.Environment;

namespace ScoutUtil.Utils.HealthCheck
{
    public static class HealthCheckConstants
    {
        /// <summary>
        /// Upper bound on how many machines the command-line handler checks in parallel.
        /// </summary>
        public const int MAX_CONCURRENT_MACHINE_COUNT = 5;
        static public readonly string HealthCheckRootPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Obrotro\TelemetryService\HealthCheck";
        static public readonly string HealthCheckLogPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Obrotro\TelemetryService";
        /// <summary>
        /// Ends with a backslash because callers append a machine FQDN to it directly, for example
        /// HealthCheckDataPath + "a.x.com".
        /// </summary>
        static public readonly string HealthCheckDataPath = HealthCheckRootPath + @"\Data\";
        static public readonly string HealthCheckScriptPath = HealthCheckRootPath + @"\Scripts\";
        /// <summary>
        /// Follows the executing assembly's location. ExtractHealthCheckBundles unpacks scripts.zip
        /// from its Scripts subfolder and then deletes this whole folder.
        /// </summary>
        static public readonly string HealthCheckBundlesRootPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\Diagnose";
        static public readonly string HealthCheckBundlespath = HealthCheckBundlesRootPath + @"\Scripts\";
        static public readonly int CheckScriptsVersionCount = 5;
        /// <summary>
        /// Separates machines in the MachineFQDN value, as in "a.x.com,b.x.com";
        /// ValidateMachineFQDN removes it before matching.
        /// </summary>
        static public readonly string HealthCheckCliParameter_MachineFQDNSplitter = ",";
        /// <summary>
        /// These names are mixed case, but the validators compare keys against their lowercased
        /// form, so a key is checked only if it arrives in lowercase.
        /// </summary>
        static public readonly string HealthCheckCliParameter_MachineFQDN = "MachineFQDN";
        static public readonly string HealthCheckCliParameter_MachineType = "MachineType";
        static public readonly string HealthCheckCliParameter_ScriptVersion = "ScriptVersion";
        static public readonly string HealthCheckCliParameter_ReportName = "ReportName";
        static public readonly string HealthCheckCliParameter_SkipAdminCheck = "SkipAdminCheck";
        static public readonly string HealthCheckCliParameter_UpdateScripts = "UpdateScripts";
        static public readonly string HealthCheckCliParameter_DisableCeip = "DisableCeip";
        static public readonly string HealthCheckCliParameter_Help = "Help";
        /// <summary>
        /// SkipAdminCheck and the other 0/1 switches accept only "0" or "1"; with "1", the script's
        /// skipAdminCheck switch is added when the script declares it.
        /// </summary>
        static public readonly string HealthCheckCliParameter_DefaultSkipAdminCheck = "0";
        static public readonly string HealthCheckCliParameter_DefaultMachineType = "WindowsVDA";
        static public readonly string HealthCheckCliParameter_MachineTypeStoreFront = "StoreFront";
        static public readonly string HealthCheckCliParameter_MachineTypeDDC = "DDC";
        /// <summary>
        /// Contains a space. The machine-type error message shows it without the space, and
        /// FormatParamaterValue maps "ls" and "licenseserver" to the lowercase spaced form.
        /// </summary>
        static public readonly string HealthCheckCliParameter_MachineTypeLS = "License Server";
        static public readonly string HealthCheckCliParameter_DefaultReportName = "HealthCheckReport";

        public const int ChcScheduleCredentialsErrorCode = -2147023570; // 0x8007052E_: Logon failure: unknown user name or bad password.
        static public readonly string CHC_DownloadURL = "http://docs.obrotro.com/en-us/obrotro-virtual-apps-desktops/";

        static public readonly string ReportDescription = "Cloud Health Check Execute complete at scheduled time, please check below details:";

        static public readonly string ChcScheduleCredentialsErrorName = "ChcScheduleCredentialsError";
        static public readonly string ChcNotExecuted = "Below machines were not executed during the scheduled time:";

        //task schedule
        static public readonly string ChcCliExePath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\CloudHealthCheck.exe";
        static public readonly string HealthCheckCliExeName = "HealthCheckCLI.exe";
        static public readonly string HealthCheckCliPath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), HealthCheckCliExeName);

        /// <summary>
        /// Rebuilt on each read, unlike the readonly fields; the scheduled machine list, settings,
        /// status and trigger files below are all placed in this folder.
        /// </summary>
        static public string ScheduleChcPath { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Obrotro\TelemetryService\ChcSchedule"); } }
        static public string ScheduleChcReportPath { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Obrotro\TelemetryService\ChcSchedule\report"); } }
        static public string ScheduledChcMachinePath { get { return Path.Combine(ScheduleChcPath, "ChcScheduledMachineList.json"); } }
        static public string ScheduledChcSettingPath { get { return Path.Combine(ScheduleChcPath, "ChcScheduledSettings.json"); } }
        static public string ScheduledChcStatusPath { get { return Path.Combine(ScheduleChcPath, "ChcScheduledStatus.json"); } }
        static public string ScheduledChcTriggerPath { get { return Path.Combine(ScheduleChcPath, "ChcScheduledTrigger.ps1"); } }

        static public readonly string ChcScheduleCommandName = "ExecuteScheduledChecks";
        static public readonly string ChcScheduleTaskName = "CloudHealthCheckScheduler";
        static public readonly string ChcScheduleTempTaskName = "CloudHealthCheckSchedulerTemp";
        static public readonly string ChcScheduleTaskDescription = "This task is created by Obrotro Cloud Health Check, any change to this task will be lost after the next edit by the tool.";

        /// <summary>
        /// Result codes the script reports: 0 means no issues, any positive value means issues were
        /// found, and these negative values are failures. Each machine is seeded with -1 before a
        /// command-line run, so -1 also covers a script that never reported.
        /// </summary>
        public const int HealthCheckScriptResultCode_CheckSuccess = 0;
        public const int HealthCheckScriptResultCode_ScriptError = -1;
        public const int HealthCheckScriptResultCode_ScriptException = -2;
        public const int HealthCheckScriptResultCode_CheckIncomplete = -3;

        /// <summary>
        /// Outcome codes for a scheduled run, kept apart from the script result codes above even
        /// though both use 0 for success.
        /// </summary>
        public const int ChcScheduleCheckResultCode_CheckSuccess = 0;
        public const int ChcScheduleCheckResultCode_CheckWithIssue = 1;
        public const int ChcScheduleCheckResultCode_CheckFailed = 2;

        static public string DiscoveredMachineFileDirPath { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Obrotro\TelemetryService\ChcDiscovery"); } }
        static public string DiscoveredMachineListFileName { get { return @"ChcDiscoveredMachineList.json"; } }

    }
}
