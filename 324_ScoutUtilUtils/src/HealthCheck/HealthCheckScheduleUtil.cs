/*
 * Runs scheduled health checks and manages their files and Windows scheduled task.
 * ExecuteScheduledCheckOnMachines reads the settings and machine list JSON. It runs a PowerShell
 * bootstrap script per machine, at most five at once, and merges the machine reports into one
 * summary. Then it saves the summary and hands it to ExecutePostActions, which writes the status
 * file and, as configured, the event log entry and trigger script run, then prunes old reports.
 * Each script's numeric result reaches its machine report only through the static CheckStatusCode.
 * A progress handler sets it, and _lock guards it along with the shared report list. Save helpers
 * return an empty string on success and the exception message on failure instead of throwing.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Management.Automation;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using HealthCheck.Utils.Schedule;
using Newtonsoft.Json;
using ScoutUtil.Utils.UsageCollection;
using ScoutUtil.Utils.Common;

namespace ScoutUtil.Utils.HealthCheck
{
    public static class HealthCheckScheduleUtil
    {
        /// <summary>
        /// One lock object serves two jobs: it serializes adds to the summary's report list from
        /// parallel workers, and it guards reads and writes of CheckStatusCode.
        /// </summary>
        private static object _lock = new object();
        /// <summary>
        /// Used as MaxDegreeOfParallelism, so no more than five bootstrap scripts run at the same
        /// time.
        /// </summary>
        private const int MAX_CONCURRENT_COLLECTION = 5;

        public enum ScheduleStatus { None, Off, Normal, Error }

        /// <summary>
        /// The record kept in the status file: the outcome of the last scheduled run and the report
        /// it points to.
        /// </summary>
        public class ScheduleResultInfo
        {
            public ScheduleStatus ScheduleStatus { set; get; }
            public string ScheduleResultPath { set; get; }
        }

        /// <summary>
        /// Get schedule result info 
        /// </summary>
        public static ScheduleResultInfo GetScheduleResultInfoFromFile(string jsonPath = null)
        {
            Logging.Debug("Enter in GetScheduleResultInfoFromFile.");
            // A null argument selects the default status file, so callers can pass a test path or
            // nothing.
            jsonPath = jsonPath ?? HealthCheckConstants.ScheduledChcStatusPath;
            try
            {
                // A missing file, an unreadable file, an empty array and a null JSON value all end
                // in a null return.
                if (!File.Exists(jsonPath)) return null;
                var strStatus = File.ReadAllText(jsonPath);
                Logging.Debug("json file is: " + strStatus);
                // The file holds an array, matching what SaveScheduleResultInfo writes; only the
                // first element is used.
                var Statuses = JsonConvert.DeserializeObject<ScheduleResultInfo[]>(strStatus);
                if (Statuses != null && Statuses.Length != 0)
                    return Statuses[0];
            }
            catch (Exception ex)
            {
                Logging.Error("Get schedule result information from file failed with: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Save schedule result information to json
        /// </summary>
        public static string SaveScheduleResultInfo(ScheduleResultInfo resultInfo, string jsonPath = null)
        {
            try
            {
                jsonPath = jsonPath ?? HealthCheckConstants.ScheduledChcStatusPath;
                if (!Directory.Exists(HealthCheckConstants.ScheduleChcPath))
                {
                    Directory.CreateDirectory(HealthCheckConstants.ScheduleChcPath);
                }
                // Wrapped in a one-element array so GetScheduleResultInfoFromFile can read it back
                // as element 0. Any earlier content is overwritten.
                string jsonString = JsonConvert.SerializeObject(new ScheduleResultInfo[] { resultInfo });
                File.WriteAllText(jsonPath, jsonString);
            }
            catch (Exception e)
            {
                Logging.Error("Failed to save schedule settings with exception: " + e.Message);
                // Returning the message lets UI callers show it; an empty return means the write
                // succeeded.
                return e.Message;
            }
            return String.Empty;
        }

        /// <summary>
        /// Get schedule health check reports.
        /// </summary>
        public static List<HealthCheckReport> GetScheduleHealthCheckReports(ref string errorMsg)
        {
            Logging.Debug("Enter in GetScheduleHealthCheckReports.");
            List<HealthCheckReport> reports = new List<HealthCheckReport>();
            try
            {
                // Creating the folder up front lets the listing below return an empty set on first
                // use instead of throwing.
                if (!Directory.Exists(HealthCheckConstants.ScheduleChcReportPath))
                {
                    Directory.CreateDirectory(HealthCheckConstants.ScheduleChcReportPath);
                }

                // Newest first by creation time, so index 0 is the latest report.
                var reportIndexes = new DirectoryInfo(HealthCheckConstants.ScheduleChcReportPath)
                        .GetFiles("*.json")
                        .OrderByDescending(f => f.CreationTime).ToList();
                Logging.Debug("The number of schedule json reports generated is: " + reportIndexes.Count);
                foreach (var file in reportIndexes)
                {
                    // The per-file try keeps one unreadable or malformed report from dropping the
                    // rest.
                    try
                    {
                        var jsonStr = File.ReadAllText(file.FullName);
                        HealthCheckReport report = JsonConvert.DeserializeObject<HealthCheckReport>(jsonStr);
                        // ReportName becomes the full path without its extension; for example,
                        // C:\r\a.json becomes C:\r\a.
                        report.ReportName = file.FullName.Replace(".json", "");
                        reports.Add(report);
                    }
                    catch (Exception e)
                    {
                        Logging.Error("Failed to get schedule health check report from file " + file.FullName + " with exception: " + e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                Logging.Error("Failed to get schedule health check reports with exception: " + e.Message);
                // Only an outer failure sets errorMsg. Any reports read before that point are
                // still returned.
                errorMsg = e.Message;
            }
            return reports;
        }

        /// <summary>
        /// Check whether the schedule settings file exists
        /// </summary>
        public static bool IsScheduleSet()
        {
            // Only the presence of the settings file counts; its contents are not checked.
            return File.Exists(HealthCheckConstants.ScheduledChcSettingPath);
        }

        /// <summary>
        /// Save machine list to json
        /// </summary>
        public static string SaveMachineList(List<HealthCheckMachine> machineList)
        {
            try
            {
                if (!Directory.Exists(HealthCheckConstants.ScheduleChcPath))
                {
                    Directory.CreateDirectory(HealthCheckConstants.ScheduleChcPath);
                }
                string jsonString = JsonConvert.SerializeObject(machineList);
                // Replaces the whole machine list; ExecuteScheduledCheckOnMachines reads it back
                // from this path by default.
                File.WriteAllText(HealthCheckConstants.ScheduledChcMachinePath, jsonString);
            }
            catch (Exception e)
            {
                Logging.Error("Failed to save selected machine list with exception: " + e.Message);
                return e.Message;
            }
            return String.Empty;
        }

        /// <summary>
        /// Save health check settings to json
        /// </summary>
        public static string SaveSettings(HealthCheckScheduleSettings settings, string jsonPath = null)
        {
            try
            {
                // The default folder is created only when the default path is used. A
                // caller-supplied path must already have its folder.
                if (jsonPath == null)
                {
                    if (!Directory.Exists(HealthCheckConstants.ScheduleChcPath))
                    {
                        Directory.CreateDirectory(HealthCheckConstants.ScheduleChcPath);
                    }
                    jsonPath = HealthCheckConstants.ScheduledChcSettingPath;
                }
                string jsonString = JsonConvert.SerializeObject(settings);
                File.WriteAllText(jsonPath, jsonString);
            }
            catch (Exception e)
            {
                Logging.Error("Failed to save schedule settings with exception: " + e.Message);
                return e.Message;
            }
            return String.Empty;
        }

        /// <summary>
        /// Entry point for a scheduled run. It reads settings and machines, runs every check, saves
        /// the summary and does the post actions. Any exception outside the per-machine checks is
        /// recorded as an Error status, and the process ends with exit code 2.
        /// </summary>
        public static void ExecuteScheduledCheckOnMachines(string machinelistPath = null)
        {
            Logging.Debug("Coming into execute scheduled check on machines.");
            HealthCheckReport summaryReport = new HealthCheckReport();
            // Settings are read before the try so the catch block can still check the event-log
            // option.
            var settings = GetSettingsFromFile();
            try
            {
                List<HealthCheckMachine> lstMachines = GetMachineListFromFile(machinelistPath);
                // An empty or missing list ends the run quietly: no report, status file or post
                // action is produced.
                if (lstMachines != null && lstMachines.Count > 0)
                {
                    Logging.Debug("Begin to run checks on scheduled machines.");
                    // The newest script version is looked up once and given only to machines that
                    // have no version set.
                    string scriptVersion = HealthCheckUtil.GetNewestHealthCheckVersion();
                    //execute health check commands.
                    Parallel.ForEach(lstMachines, new ParallelOptions { MaxDegreeOfParallelism = MAX_CONCURRENT_COLLECTION }, machine =>
                    {
                        if (string.IsNullOrEmpty(machine.ScriptVersion))
                        {
                            machine.ScriptVersion = scriptVersion;
                        }
                        HealthCheckMachineReport machineReport = CommandLineHealthCheck(machine);
                        // List.Add is not thread-safe, so concurrent workers add their reports
                        // under the lock.
                        lock (_lock)
                        {
                            summaryReport.MachineReports.Add(machineReport);
                        }
                    });
                    // Entries that the summary reports as unexecuted for this machine list are
                    // appended after the parallel loop.
                    var unexecutedList = summaryReport.GetUnexcutedCheckMachine(lstMachines);
                    if (unexecutedList != null && unexecutedList.Count > 0)
                    {
                        summaryReport.MachineReports.AddRange(unexecutedList);
                    }

                    //save check report result
                    summaryReport.CorrectStatusCode();
                    summaryReport.SaveCheckReportResult();
                    ExecutePostActions(summaryReport, settings);
                    Logging.Debug("End to execute checks on scheduled machines.");
                }
            }
            catch (Exception e)
            {
                Logging.Error("Execute checks failed with error message: " + e.Message);
                if (settings.IsOutputEventLogChecked)
                {
                    ServiceTracing.WriteEventLog(e.Message, EventLogEntryType.Error, ServiceTracing.MessageIds.Exception);
                }
                // Records whatever ReportName the summary holds when the failure happens.
                SaveScheduleResultInfo(new ScheduleResultInfo() { ScheduleStatus = ScheduleStatus.Error, ScheduleResultPath = summaryReport.ReportName});
                // Ends the whole process with code 2, so no statement after a failed run executes.
                Environment.Exit(2);
            }
        }

        public static void ExecutePostActions(HealthCheckReport summaryReport, HealthCheckScheduleSettings settings)
        {
            // StatusCode 0 maps to Normal; any other value, such as 1 or 2, maps to Error.
            var status = summaryReport.StatusCode == 0 ? ScheduleStatus.Normal : ScheduleStatus.Error;
            SaveScheduleResultInfo(new ScheduleResultInfo() { ScheduleStatus = status, ScheduleResultPath = summaryReport.ReportName});
            if (settings.IsOutputEventLogChecked)
            {
                WriteCheckResultToEventLog(summaryReport);
            }
            if (settings.IsTriggerEnabled)
            {
                // Receives the report name, which the trigger script turns into the summary JSON
                // path.
                ExecuteTriggerScript(summaryReport.ReportName);
            }
            // Pruning comes last and runs on every call, whatever the event log and trigger
            // options are.
            RemoveOldScheduleReport(settings.ReservedReportCount);
        }

        /// <summary>
        /// Keeps the newest reserverdCount summary JSON files and deletes the rest with their .log
        /// and .html siblings. For example, seven reports with a count of 5 leaves the two oldest
        /// to delete.
        /// </summary>
        public static void RemoveOldScheduleReport(int reserverdCount)
        {
            try
            {
                var jsonFiles = new DirectoryInfo(HealthCheckConstants.ScheduleChcReportPath)
                        .GetFiles("*.json")
                        .OrderByDescending(f => f.CreationTime).Skip(reserverdCount).ToList();
                foreach (var file in jsonFiles)
                {
                    // FileInfo.Delete does nothing for a file that does not exist, so a report
                    // without a log or HTML file is still removed.
                    var logFile = new FileInfo(file.FullName.Replace(".json", ".log"));
                    var htmlFile = new FileInfo(file.FullName.Replace(".json", ".html"));
                    file.Delete();
                    logFile.Delete();
                    htmlFile.Delete();
                }
                Logging.Info("Remove outdated schedule reports under " + HealthCheckConstants.ScheduleChcReportPath);
            }
            catch (Exception e)
            {
                // An exception stops the loop; files already deleted stay deleted and the rest
                // remain.
                Logging.Error("Remove outdated schedule report failed with error message: " + e.Message);
            }
        }

        public static void WriteCheckResultToEventLog(HealthCheckReport summaryReport)
        {
            string eventLogMsg;
            EventLogEntryType eventLogType;
            ServiceTracing.MessageIds eventId;

            // Each count checks its own flag, so the three categories are counted independently of
            // the total.
            int totalCount = summaryReport.MachineReports.Count;
            int successCount = summaryReport.MachineReports.FindAll(r => r.IsSuccess).Count;
            int failureCount = summaryReport.MachineReports.FindAll(r => r.IsFailure).Count;
            int errorCount = summaryReport.MachineReports.FindAll(r => r.IsError).Count;
            string logPath = Path.Combine(HealthCheckConstants.ScheduleChcReportPath, summaryReport.ReportName + ".log");
            // Built before the switch because status codes 1 and 2 share the same message text and
            // differ only in severity and event ID.
            string w_errLog = string.Format(Properties.Resources.CHC_ScheduleEventLogCompleteWithIssue, totalCount, successCount, failureCount, errorCount, logPath);
            // Status 1 gives a warning, 2 gives an error, and any other value gives the
            // informational no-issue message with only the total count.
            switch (summaryReport.StatusCode)
            {
                case 1:
                    eventLogMsg = w_errLog;
                    eventLogType = EventLogEntryType.Warning;
                    eventId = ServiceTracing.MessageIds.CheckPassWithIssue;
                    break;
                case 2:
                    eventLogMsg = w_errLog;
                    eventLogType = EventLogEntryType.Error;
                    eventId = ServiceTracing.MessageIds.CheckFailed;
                    break;
                default:
                    eventLogMsg = string.Format(Properties.Resources.CHC_ScheduleEventLogCompleteWithNoIssue, totalCount);
                    eventLogType = EventLogEntryType.Information;
                    eventId = ServiceTracing.MessageIds.CheckPassWithNoIssue;
                    break;
            }
            ServiceTracing.WriteEventLog(eventLogMsg, eventLogType, eventId);
        }

        /// <summary>
        /// Get Machine List from file.
        /// </summary>
        public static List<HealthCheckMachine> GetMachineListFromFile(string filePath = null)
        {
            Logging.Debug("Enter in GetMachineListFromFile.");
            List<HealthCheckMachine> LstMachine = new List<HealthCheckMachine>();
            if (filePath == null)
            {
                filePath = HealthCheckConstants.ScheduledChcMachinePath;
            }
            try
            {
                // A missing file returns an empty list rather than null.
                if (!File.Exists(filePath)) return LstMachine;
                var strMachine = File.ReadAllText(filePath);
                Logging.Debug("json file is: " + strMachine);
                // A file containing JSON null yields null here; ExecuteScheduledCheckOnMachines
                // checks for that.
                LstMachine = JsonConvert.DeserializeObject<List<HealthCheckMachine>>(strMachine);
            }
            catch (Exception ex)
            {
                // On a read or parse failure the method returns the empty list created above.
                Logging.Error("Get Machine List from file failed with: " + ex.Message);
            }
            return LstMachine;
        }

        /// <summary>
        /// Get Settings from file
        /// </summary>
        public static HealthCheckScheduleSettings GetSettingsFromFile(string filePath = null)
        {
            Logging.Debug("Enter in GetSettingsFromFile.");
            // Starts from the settings already in HealthCheckContext, which are returned when the
            // file is missing or cannot be parsed.
            HealthCheckScheduleSettings settings = HealthCheckContext.ChcScheduleSettings;
            if (filePath == null)
            {
                filePath = HealthCheckConstants.ScheduledChcSettingPath;
            }
            try
            {
                if (!File.Exists(filePath)) return settings;
                var strSettings = File.ReadAllText(filePath);
                Logging.Debug("json file is: " + strSettings);
                settings = JsonConvert.DeserializeObject<HealthCheckScheduleSettings>(strSettings);
            }
            catch (Exception ex)
            {
               Logging.Error("Get schedule settings from file failed with: " + ex.Message);
            }
            return settings;
        }

        /// <summary>
        /// Runs the health check script against a machine in a PowerShell instance.
        /// </summary>
        public static HealthCheckMachineReport CommandLineHealthCheck(HealthCheckMachine healthCheckMachine, string inTimeStamp = null)
        {
            Logging.Debug("Enter in commandlinehealthcheck");
            // The script lives in a subfolder named by the machine's ScriptVersion under the
            // script root.
            string strCommand = Path.Combine(HealthCheckConstants.HealthCheckScriptPath, healthCheckMachine.ScriptVersion + @"\Obrotro.Diagnose.BlueprintBootstrap.ps1");
            // A caller can pass a timestamp so the report names match files it expects. Otherwise
            // the current local time is used as a 14-digit value.
            string timestamp = (inTimeStamp == null) ? DateTime.Now.ToString("yyyyMMddHHmmss") : inTimeStamp;
            HealthCheckMachineReport check = new HealthCheckMachineReport();
            // These paths are computed here, under a folder named by the machine FQDN. They match
            // where the script is given the same FQDN and timestamp; they are not read back from
            // the script.
            string machineReportDir = Path.Combine(HealthCheckConstants.HealthCheckDataPath, healthCheckMachine.MachineFqdn);
            check.HtmlReportPath = Path.Combine(machineReportDir, timestamp + "-issues.html");
            check.JsonReportPath = Path.Combine(machineReportDir, timestamp + "-issues.json");
            check.LogPath = Path.Combine(machineReportDir, "log.txt");
            check.Machine = healthCheckMachine;
            try
            {
                using (PowerShell instance = PowerShell.Create())
                {
                    // The handler is attached before Invoke so it captures the final progress
                    // record carrying the result code.
                    instance.Streams.Progress.DataAdded += new EventHandler<DataAddedEventArgs>(healthCheckProcessHandler);
                    PSCommand command = new PSCommand();
                    command.AddCommand(strCommand).AddParameter("fqdn", healthCheckMachine.MachineFqdn).AddParameter("machineType", healthCheckMachine.MachineType).AddParameter("timestamp", timestamp).AddParameter("version", healthCheckMachine.ScriptVersion);
                    // The switch is added only when configuration enables auto-fix and the script
                    // text contains the parameter name, so older scripts never receive an unknown
                    // parameter.
                    if (AppConfig.getBoolValue(AppConfig.enableAutoFixKey, AppConfig.defaultEanbleAutoFix) && File.ReadAllText(strCommand).IndexOf("enableAutoFix") >= 0)
                    {
                            command.AddParameter("enableAutoFix");
                    }
                    instance.Commands = command;
                    Logging.Debug("Begin to execute Command line : " + strCommand + " -fqdn " + healthCheckMachine.MachineFqdn + " -machineType " + healthCheckMachine.MachineType + " -timestamp " + timestamp + " -version " + healthCheckMachine.ScriptVersion);
                    instance.Invoke();
                    // The result comes from the shared static value as it stands after Invoke
                    // returns, read under the same lock the handler writes with.
                    lock (_lock)
                    {
                        check.Status = CheckStatusCode;
                        Logging.Info("End to execute Command line, please find report here : " + check.HtmlReportPath + ", statuscode: " + CheckStatusCode);
                    }
                }
            }
            catch (Exception e)
            {
                // -2 marks a run that threw, as opposed to a code reported by the script.
                check.Status = -2; //execution failed
                Logging.Error("Command execute failed due to " + e.Message);
            }
            return check;
        }

        /// <summary>
        /// Shared by every run in the process and never reset here, so a script that reports no
        /// code leaves the previous value in place.
        /// </summary>
        public static int CheckStatusCode { get; set; }


        private static void healthCheckProcessHandler(object sender, DataAddedEventArgs e)
        {
            // The sender is the progress stream of the PowerShell instance, and e.Index points to
            // the record just added.
            ProgressRecord newRecord = ((PSDataCollection<ProgressRecord>)sender)[e.Index];
            Logging.Debug("Activity: " + newRecord.Activity + " , CurrentOperation: " + newRecord.CurrentOperation + " , Status: " + newRecord.StatusDescription + " , PercentComplete: " + newRecord.PercentComplete + "%.");
            int value;
            // Only a record at 100 percent whose status text parses as an integer sets the code.
            // For example, StatusDescription "1" at 100 percent stores 1; other records are only
            // logged.
            if (newRecord.PercentComplete == 100 && int.TryParse(newRecord.StatusDescription, out value))
            {
                lock (_lock)
                {
                    CheckStatusCode = value;
                }
                Logging.Info("CheckStatusCode is: " + CheckStatusCode);
            }
        }
        #region schedule task UI

        /// <summary>
        /// Builds a task that runs the CLI schedule command, sends the choices to usage collection,
        /// and creates the task in Task Scheduler. Failures come back in the task's ErrorMessage
        /// and ErrorCode, not as exceptions.
        /// </summary>
        public static HealthCheckScheduleTask SaveScheduleTask(string taskName,string userName, string password, HealthCheckSchedueType scheduleType, int hour = 0, int repeatAfter = 0, Action saveSchedule = null)
        {
            HealthCheckScheduleTask task = new HealthCheckScheduleTask();
            task.SchedueType = scheduleType;
            task.Hour = hour;
            // A repeatAfter of 0 or less disables repetition; the value is stored as given.
            task.IsRepeatAfterEnabled = repeatAfter > 0;
            task.RepeatAfter = repeatAfter;
            task.ExePath = HealthCheckConstants.ChcCliExePath;
            task.CommandName = HealthCheckConstants.ChcScheduleCommandName;
            task.TaskName = taskName;
            task.Description = HealthCheckConstants.ChcScheduleTaskDescription;
            Logging.Debug(string.Format("SchedueType: {0}, Hour:{1}",task.SchedueType.ToString(),task.Hour));
            UsageCollectionContext.OnScheduleOption(task.SchedueType.ToString());
            UsageCollectionContext.OnScheduleTriggerTime(task.Hour.ToString());
            if (repeatAfter > 0) UsageCollectionContext.OnScheduleRepeatAfter(repeatAfter.ToString());
            task.CreateInTaskScheduler(userName, password, saveSchedule);
            if (string.IsNullOrEmpty(task.ErrorMessage))
                Logging.Info("Saved schedule task successfully.");
            else
            {
                Logging.Error("Failed to save schedule task with error: " + task.ErrorMessage);
            }

            return task;
        }

        /// <summary>
        /// Turns the UI selections into a schedule type. FrequencyIndex 0 disables the task, 1
        /// schedules a single weekday, and 2 schedules a daily run. Any other index keeps the
        /// disabled default.
        /// </summary>
        public static string SaveScheduleTaskUI(HealthCheckScheduleSettings settings, string userName, string password, bool disableTask = false)
        {
            HealthCheckSchedueType scheduleType = HealthCheckSchedueType.IsDisabled;
            switch (settings.FrequencyIndex)
            {
                case 0:
                    scheduleType = HealthCheckSchedueType.IsDisabled;
                    break;
                case 1:
                    // The weekday index becomes a power of two; for example, DayIndex 3 gives the
                    // enum value 8.
                    scheduleType = (HealthCheckSchedueType)Math.Pow(2, settings.DayIndex);
                    break;
                case 2:
                    scheduleType = HealthCheckSchedueType.IsDaily;
                    break;
            }
            var task = SaveScheduleTask(HealthCheckConstants.ChcScheduleTaskName,userName, password, scheduleType,
                settings.HourIndex, settings.RepeatAfterChecked ? settings.RepeatAfter : 0, null);
            return getMessage(task);
        }

        private static string getMessage(HealthCheckScheduleTask task)
        {
            // This one error code becomes the credentials error constant; every other failure
            // passes its message through, and success returns an empty or null message.
            if (task.ErrorCode == -2147023570) //pass or username incorrect
                return HealthCheckConstants.ChcScheduleCredentialsErrorName;
            return task.ErrorMessage;
        }

        /// <summary>
        /// Checks the credentials by creating a temporary daily task under a separate name. The
        /// task is deleted only when creation succeeds; the error message, or an empty value, is
        /// returned.
        /// </summary>
        public static string TrySaveScheduleTaskUI(string userName, string password)
        {
            var testTask = SaveScheduleTask(HealthCheckConstants.ChcScheduleTempTaskName, userName, password, HealthCheckSchedueType.IsDaily);
            string tryMessage = getMessage(testTask);
            if (string.IsNullOrEmpty(tryMessage)) // delete temp Task
            {
                testTask.DeleteInTaskScheduler();
            }
            return tryMessage;
        }

        #endregion

        #region Schedule Trigger script
        /// <summary>
        /// Writes the bundled trigger script only when no file exists, so user edits are kept. It
        /// always returns an empty string, and failures are only logged.
        /// </summary>
        public static string SaveDefaultTriggerFile(string scriptFilePath =null)
        {
            scriptFilePath = scriptFilePath ?? HealthCheckConstants.ScheduledChcTriggerPath;
            if (!File.Exists(scriptFilePath))
            {
                try
                {
                    if (!Directory.Exists(HealthCheckConstants.ScheduleChcPath))
                    {
                        Directory.CreateDirectory(HealthCheckConstants.ScheduleChcPath);
                    }
                    string script = System.Text.Encoding.UTF8.GetString(Properties.Resources.ChcScheduledTrigger);
                    // Encoding.UTF8 writes a byte order mark, so the file starts with one even
                    // though the resource bytes are decoded first.
                    File.WriteAllText(scriptFilePath, script, System.Text.Encoding.UTF8); //use UTF8 with BOM
                }
                catch (Exception e)
                {
                    Logging.Error("SaveDefaultTriggerFile failed with exception: "+ e.Message);
                }
            }
            Logging.Debug("SaveDefaultTriggerFile completed sucessfully.");
            return "";
        }

        public static string ResetDefaultTriggerFile(string scriptFilePath=null)
        {
            scriptFilePath = scriptFilePath ?? HealthCheckConstants.ScheduledChcTriggerPath;
            if (File.Exists(scriptFilePath))
            {
                try
                {
                    // The backup name appends a 14-digit local time to the full file name,
                    // extension included.
                    string backupName = scriptFilePath + DateTime.Now.ToString("_yyyyMMddHHmmss");
                    File.Move(scriptFilePath, backupName);
                    Logging.Info("Backup health check schedule trigger script to " + backupName);
                }
                catch (Exception e)
                {
                    Logging.Error("ResetDefaultTriggerFile failed with exception: " + e.Message);
                }
            }
            // If the rename failed, the file still exists and this call leaves it unchanged.
            SaveDefaultTriggerFile(scriptFilePath);
             Logging.Debug("ResetDefaultTriggerFile completed sucessfully.");
            return "";
        }

        /// <summary>
        /// Runs the trigger script, creating the default one first if it is missing, and passes it
        /// the summary JSON path as JsonReportPath. A false result from the script is only logged;
        /// only an exception produces a non-empty return.
        /// </summary>
        public static string ExecuteTriggerScript(string reportName, string scriptFilePath = null)
        {
            scriptFilePath = scriptFilePath ?? HealthCheckConstants.ScheduledChcTriggerPath;
            if (!File.Exists(scriptFilePath))
            {
                //copy trigger script file
                SaveDefaultTriggerFile(scriptFilePath);
            }
            try
            {
                var strCmd = File.ReadAllText(scriptFilePath, System.Text.Encoding.UTF8);
                // Resolves against the report folder; it names the same summary JSON that
                // RemoveOldScheduleReport later keeps or deletes.
                var parameterFile = Path.Combine(HealthCheckConstants.ScheduleChcReportPath, reportName + ".json");
                var parameters = new Dictionary<string, string>();
                parameters.Add("JsonReportPath", parameterFile);

                if (PSUtils.ExecutePSScript(strCmd, parameters))
                {
                    Logging.Info("Executed health check schedule trigger script successfully.");
                }
                else
                {
                    Logging.Error("Executed health check schedule trigger script failure.");
                }

            }
            catch (Exception e)
            {
                Logging.Error("ExecuteTriggerScript failed with exception: " + e.Message);
                return e.Message;
            }
            return "";
        }
        #endregion
    }
}
