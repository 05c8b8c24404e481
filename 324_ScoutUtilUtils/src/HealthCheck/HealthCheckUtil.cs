/*
 * Provides the static operations behind the health-check command line: checking parameter values,
 * running the versioned PowerShell bootstrap script, tracking each machine's result code, and
 * managing script bundles and report files. CommandLineHealthCheck invokes the script
 * synchronously and listens to its progress stream. healthCheckProcessHandler turns the final
 * progress record into an entry in CheckStatusCodeDict, which CheckStatusCode and GetStatusText
 * interpret. Script versions are ten-digit folders under the script path, and
 * GetNewestHealthCheckVersion picks the latest. Report files are cleared before a run, and their
 * -issues variants are renamed afterwards.
 */
using ScoutUtil.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Management.Automation;
using System.Text.RegularExpressions;
using ScoutUtil.Utils.Common;

namespace ScoutUtil.Utils.HealthCheck
{
    public static class HealthCheckUtil
    {
        public enum CheckStatus
        {
            CheckFailed = -1,
            CheckWithNoIssue = 0,
            CheckWithIssues = 1
        }

        /// <summary>
        /// Keyed by lowercased FQDN. SetStatusCode writes it, and the command-line handler reads
        /// one entry after each machine finishes.
        /// </summary>
        public static Dictionary<string, int> CheckStatusCodeDict { get; private set; } = new Dictionary<string, int>();
        /// <summary>
        /// Sums up all machines: -1 if there are none or any is -1, 0 if every one is 0, otherwise
        /// 1. So {a:0, b:4} gives 1, and {a:0, b:-2} also gives 1, because only -1 is checked for
        /// first.
        /// </summary>
        public static int CheckStatusCode
        {
            get
            {
                if (CheckStatusCodeDict.Count == 0 || CheckStatusCodeDict.Values.Count(c => c == HealthCheckConstants.HealthCheckScriptResultCode_ScriptError) > 0)
                {
                    return HealthCheckConstants.HealthCheckScriptResultCode_ScriptError;
                }

                if (CheckStatusCodeDict.Count == CheckStatusCodeDict.Values.Count(c => c == HealthCheckConstants.HealthCheckScriptResultCode_CheckSuccess))
                {
                    return HealthCheckConstants.HealthCheckScriptResultCode_CheckSuccess;
                }

                return 1;
            }
        }

        /// <summary>
        /// Set status dictionary key-value
        /// </summary>
        /// <param name="fqdn"></param>
        /// <param name="statusCode"></param>
        /// <returns>true: set value to existing key; false: set value to new key</returns>
        public static bool SetStatusCode(string fqdn, int statusCode)
        {
            // Lowercasing makes keys case-insensitive, so "A.x.com" overwrites the entry for
            // "a.x.com".
            var key = fqdn.ToLower();

            if (CheckStatusCodeDict.ContainsKey(key))
            {
                CheckStatusCodeDict[key] = statusCode;
                return true;
            }

            CheckStatusCodeDict.Add(key, statusCode);
            return false;
        }

        /// <summary>
        /// Outside cloud mode only, turns the exact strings "ls" and "licenseserver" into "license
        /// server", the form ValidateMachineType accepts. The comparison is case-sensitive, so "LS"
        /// is returned unchanged.
        /// </summary>
        internal static string FormatParamaterValue(string value)
        {
            if (!AppConfig.ServeCloudHealthCheck)
            {
                if (value == "ls" || value == "licenseserver")
                {
                    value = "license server";
                }
            }
            return value;
        }

        /// <summary>
        /// Only makes sure the script folder exists unless scripts.zip is in the bundle folder.
        /// When the zip is there, every subfolder under the script path is deleted before the zip
        /// is extracted into it. The zip and the whole bundle root are then removed, so a second
        /// call finds nothing to extract.
        /// </summary>
        public static void ExtractHealthCheckBundles()
        {
            Directory.CreateDirectory(HealthCheckConstants.HealthCheckScriptPath);
            var path = HealthCheckConstants.HealthCheckBundlespath + "scripts.zip";
            if (File.Exists(path))
            {
                Logging.Debug(string.Format("Start to extract file: {0}", path));

                var di = new DirectoryInfo(HealthCheckConstants.HealthCheckScriptPath);
                foreach (DirectoryInfo dir in di.GetDirectories())
                {
                    dir.Delete(true);
                }

                ZipFile.ZipFile.ExtractToDirectory(path, HealthCheckConstants.HealthCheckScriptPath);
                File.Delete(path);
                Directory.Delete(HealthCheckConstants.HealthCheckBundlesRootPath, true);
                Logging.Debug("End to estract Scripts.zip file and delete directory : " + HealthCheckConstants.HealthCheckBundlesRootPath);
            }
        }

        /// <summary>
        /// Acts only when the key equals the lowercased parameter name; any other key returns an
        /// empty string. The value must be exactly ten digits and name an existing folder under the
        /// script path, so a well-formed version that was never extracted still fails.
        /// </summary>
        public static string ValidateScriptVersion(KeyValuePair<string, string> parameter)
        {
            string error = string.Empty;
            const string formatScript = @"^\d{10}$";
            if (parameter.Key.Equals(HealthCheckConstants.HealthCheckCliParameter_ScriptVersion.ToLower()))
            {
                if (!Regex.IsMatch(parameter.Value, formatScript, RegexOptions.IgnoreCase))
                {
                    error = "ScriptVersion value is not in correct format, it should be a number like 2020072907";
                }
                else if (!Directory.Exists(Path.Combine(HealthCheckConstants.HealthCheckScriptPath, parameter.Value)))
                {
                    error = string.Format("ScriptVersion {0} doesn't exist under {1}", parameter.Value, HealthCheckConstants.HealthCheckScriptPath.ToString());
                }
            }

            return error;
        }

        public static string ValidateSkipAdminCheckValue(KeyValuePair<string, string> parameter)
        {
            return ValidateParameterValue(HealthCheckConstants.HealthCheckCliParameter_SkipAdminCheck, parameter);
        }
        public static string ValidateDisableCEIPValue(KeyValuePair<string, string> parameter)
        {
            return ValidateParameterValue(HealthCheckConstants.HealthCheckCliParameter_DisableCeip, parameter);
        }
        public static string ValidateUpdateScriptsValue(KeyValuePair<string, string> parameter)
        {
            return ValidateParameterValue(HealthCheckConstants.HealthCheckCliParameter_UpdateScripts, parameter);
        }

        /// <summary>
        /// Used by the three 0/1 switch checks above. After lowercasing, only "0" or "1" pass, so
        /// "true" or "" gets the invalid-value message naming parameterName.
        /// </summary>
        public static string ValidateParameterValue(string parameterName, KeyValuePair<string, string> parameter)
        {
            string error = string.Empty;
            if (parameter.Key.Equals(parameterName.ToLower()))
            {
                string parameterValue = parameter.Value.ToLower();
                List<string> allowingValues = new List<string>() { "0", "1" };
                if (!allowingValues.Contains(parameterValue))
                {
                    error = string.Format(Properties.Resources.HealthCheckCLI_ParameterValueInvalid, parameterName);
                }
            }

            return error;
        }

        /// <summary>
        /// Matches by substring on the lowercased value, so "WindowsVDA" passes through "vda".
        /// Outside cloud mode, ddc and license server are also accepted. A value such as "ls"
        /// contains none of these and gets the error, whose list of types omits DDC and License
        /// Server in cloud mode.
        /// </summary>
        public static string ValidateMachineType(KeyValuePair<string, string> parameter)
        {
            string error = string.Empty;
            if (parameter.Key.Equals(HealthCheckConstants.HealthCheckCliParameter_MachineType.ToLower()))
            {
                string machineType = parameter.Value.ToLower();
                List<string> allowingTypes = new List<string>() { "vda", "storefront" };
                if (!AppConfig.ServeCloudHealthCheck)
                {
                    allowingTypes.AddRange(new string[] { "ddc", "license server" });
                }
                if (allowingTypes.Where(t => machineType.IndexOf(t) >= 0).Count() == 0)
                {
                    error = string.Format(Properties.Resources.HealthCheckCLI_ParameterValueMachineType,
                                          HealthCheckConstants.HealthCheckCliParameter_MachineType,
                                          HealthCheckConstants.HealthCheckCliParameter_DefaultMachineType,
                                          HealthCheckConstants.HealthCheckCliParameter_MachineTypeStoreFront + (AppConfig.ServeCloudHealthCheck ? "" : " / " + HealthCheckConstants.HealthCheckCliParameter_MachineTypeDDC + " / " + HealthCheckConstants.HealthCheckCliParameter_MachineTypeLS.Replace(" ", ""))); ;
                }
            }

            return error;
        }

        /// <summary>
        /// Removes commas, then matches the joined string against one FQDN pattern. The pattern
        /// requires 4 to 253 characters overall and labels of up to 63 letters, digits and hyphens
        /// that neither start nor end with a hyphen. It must end in a top-level label of 2 to 63
        /// letters. So "a.x.com,b.x.com" is checked as "a.x.comb.x.com", which matches.
        /// </summary>
        public static string ValidateMachineFQDN(KeyValuePair<string, string> parameter)
        {
            string error = string.Empty;

            const string formatFQDN = @"(?=^.{4,253}$)(^((?!-)[a-zA-Z0-9-]{0,62}[a-zA-Z0-9]\.)+[a-zA-Z]{2,63}$)";
            if (parameter.Key.Equals(HealthCheckConstants.HealthCheckCliParameter_MachineFQDN.ToLower()))
            {
                if (!Regex.IsMatch(parameter.Value.Replace(HealthCheckConstants.HealthCheckCliParameter_MachineFQDNSplitter, ""), formatFQDN, RegexOptions.IgnoreCase))
                {
                    error = string.Format(Properties.Resources.HealthCheckCLI_ParameterValueMachineFQDN,
                                          HealthCheckConstants.HealthCheckCliParameter_MachineFQDN);
                }
            }

            return error;
        }

        /// <summary>
        /// Rejects a name that contains any character the platform disallows in file names, because
        /// the name becomes part of each report's path; an empty value passes.
        /// </summary>
        public static string ValidateReportName(KeyValuePair<string, string> parameter)
        {
            string error = string.Empty;
            if (parameter.Key.Equals(HealthCheckConstants.HealthCheckCliParameter_ReportName.ToLower()))
            {
                if (parameter.Value.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    error = string.Format(Properties.Resources.HealthCheckCLI_ParameterValueReportName,
                                          HealthCheckConstants.HealthCheckCliParameter_ReportName);
                }
            }

            return error;
        }

        /// <summary>
        /// The script path is the version folder plus the bootstrap script. When inTimeStamp is
        /// null, the current local time in yyyyMMddHHmmss form is passed; the CLI handler passes
        /// the report name instead. The enableAutoFix and skipAdminCheck switches are added only
        /// when enabled and the script's text contains the switch name, so a script that lacks that
        /// parameter isn't given it. Invoke blocks until the script finishes.
        /// </summary>
        public static void CommandLineHealthCheck(string machineType, string packageVersion, string fqdn, string inTimeStamp = null, string skipAdminCheck = "0")
        {
            var path = Path.Combine(HealthCheckConstants.HealthCheckScriptPath, packageVersion + @"\Obrotro.Diagnose.BlueprintBootstrap.ps1");
            var timestamp = (inTimeStamp == null ? (DateTime.Now.ToString("yyyyMMddHHmmss")) : inTimeStamp);
            using (PowerShell powerShellInstance = PowerShell.Create())
            {
                // Subscribed before Invoke, so every progress record the script writes, including
                // the final status, reaches the handler.
                powerShellInstance.Streams.Progress.DataAdded += healthCheckProcessHandler;
                var ps = new PSCommand();
                ps.AddCommand(path).AddParameter("fqdn", fqdn).AddParameter("machineType", machineType).AddParameter("timestamp", timestamp).AddParameter("version", packageVersion);
                if (AppConfig.getBoolValue(AppConfig.enableAutoFixKey, AppConfig.defaultEanbleAutoFix) && File.ReadAllText(path).IndexOf("enableAutoFix") >= 0)
                {
                    ps.AddParameter("enableAutoFix");
                }

                if ("1".Equals(skipAdminCheck) && File.ReadAllText(path).IndexOf("skipAdminCheck") >= 0)
                {
                    ps.AddParameter("skipAdminCheck");
                }

                powerShellInstance.Commands = ps;
                Logging.Debug("Begin to execute health check scripts: " + path + " -fqdn " + fqdn + " -machineType " + machineType + " -timestamp " + timestamp + " -version " + packageVersion);
                powerShellInstance.Invoke();
                Logging.Info("End to health check scripts, report and log foler: " + HealthCheckConstants.HealthCheckDataPath + fqdn);
            }
        }

        /// <summary>
        /// Every progress record is logged. Only a record with PercentComplete 100 and a numeric
        /// StatusDescription sets a status, keyed by its Activity. For example, Activity "a.x.com"
        /// at 100 with "3" stores 3 for a.x.com, while a non-numeric description leaves the seeded
        /// value.
        /// </summary>
        static void healthCheckProcessHandler(object sender, DataAddedEventArgs e)
        {
            var progressRecord = ((PSDataCollection<ProgressRecord>)sender)[e.Index];
            Logging.Debug("Activity: " + progressRecord.Activity + " , CurrentOperation: " + progressRecord.CurrentOperation + " , Status: " + progressRecord.StatusDescription + " , PercentComplete: " + progressRecord.PercentComplete + "%.");

            if (progressRecord.PercentComplete == 100 && int.TryParse(progressRecord.StatusDescription, out int statusCode))
            {
                SetStatusCode(progressRecord.Activity, statusCode);
                Logging.Info(string.Format("[{0}]CheckStatusCode is: {1}", progressRecord.Activity, statusCode));
            }
        }

        /// <summary>
        /// Only -1 maps to the failed text and only 0 to the no-issue text; every other code,
        /// including -2, -3 and all positives, maps to the with-issues text.
        /// </summary>
        public static string GetStatusText(int currentStatusText)
        {
            switch (currentStatusText)
            {
                case (int)HealthCheckConstants.HealthCheckScriptResultCode_ScriptError:
                    return ScoutUtil.Properties.Resources.RowCheckStatusFailed;
                case (int)HealthCheckConstants.HealthCheckScriptResultCode_CheckSuccess:
                    return ScoutUtil.Properties.Resources.RowCheckStatusSuccessWithoutIssue;
                default:
                    return ScoutUtil.Properties.Resources.RowCheckStatusSuccessWithIssue;
            }
        }

        //Folder name format is yyyyMMddHH, ex: 2020072907, use YMD value to compare the time
        public static string GetNewestHealthCheckVersion()
        {
            // Returns null when no folder qualifies or listing the script folder throws. Ten-digit
            // names that fail to parse, such as one with hour 25, are logged and skipped. Among
            // the rest, the latest parsed time wins whatever the directory order.
            string ver = null;
            DateTime lastWriteTime = DateTime.MinValue;
            try
            {
                var reg = new Regex(@"^\d{10}$",
                                        RegexOptions.Compiled
                                        | RegexOptions.IgnoreCase);
                var di = new System.IO.DirectoryInfo(HealthCheckConstants.HealthCheckScriptPath);
                foreach (var di2 in di.GetDirectories())
                {
                    if (reg.Matches(di2.Name).Count > 0)
                    {
                        try
                        {
                            var dt = DateTime.ParseExact(di2.Name, @"yyyyMMddHH", null);

                            if (ver == null || DateTime.Compare(lastWriteTime, dt) < 0)
                            {
                                ver = di2.Name;
                                lastWriteTime = dt;
                            }
                        }
                        catch(Exception ex)
                        {
                            Logging.Error("Folder name format is invalid.", ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Error("GetNewestHealthCheckVersion failed.", ex);
            }
            return ver;
        }
        
		/// <summary>
		/// Sets the updater's diagnose directory before updating the named diagnose, "checks" by
		/// default.
		/// </summary>
		public static void Cmdlet_AutoUpdateDiagnose_Update(string diagnoseName = "checks")
		{
			AutoUpdateDiagnose auto = new AutoUpdateDiagnose();
			auto.SetDiagnoseDirectory();
			auto.AutoUpdate(diagnoseName);			
		}

        /// <summary>
        /// Reads the toggle from configuration again on each call and starts the background update
        /// of "checks" only when the toggle is on.
        /// </summary>
        public static void AutoUpdateBackground()
        {
            HealthCheckContext.GetAutoUpdateHealthCheckToggle();
			Logging.Info("AutoUpdateHealthCheckToggle is: " + HealthCheckContext.AutoUpdateHealthCheckEnabled.ToString());
            if (HealthCheckContext.AutoUpdateHealthCheckEnabled)
			{
                AutoUpdateDiagnose auto = new AutoUpdateDiagnose();
                var diagnoseName = "checks";
                auto.AutoUpdateBackground(diagnoseName);
			}
        }

        /// <summary>
        /// Combines the data path, the machine's folder and reportName plus suffix: ("a.x.com",
        /// "HealthCheckReport", ".html") gives &lt;data path&gt;a.x.com\HealthCheckReport.html.
        /// </summary>
        public static string GetReportFullPathWithoutSuffix(string machineFQDN, string reportName, string suffix)
        {
            return Path.Combine(HealthCheckConstants.HealthCheckDataPath, machineFQDN, reportName + suffix);
        }

        /// <summary>
        /// Deletes the plain and -issues versions of both the HTML and the JSON report; missing
        /// files are skipped, so it also works before a machine's first check.
        /// </summary>
        public static void ClearHealthCheckReport(string machineFQDN, string reportName)
        {
            string reportFullPath = GetReportFullPathWithoutSuffix(machineFQDN, reportName, "-issues.html");
            if (File.Exists(reportFullPath))
            {
                File.Delete(reportFullPath);
            }
            reportFullPath = GetReportFullPathWithoutSuffix(machineFQDN, reportName, ".html");
            if (File.Exists(reportFullPath))
            {
                File.Delete(reportFullPath);
            }

            reportFullPath = GetReportFullPathWithoutSuffix(machineFQDN, reportName, "-issues.json");
            if (File.Exists(reportFullPath))
            {
                File.Delete(reportFullPath);
            }
            reportFullPath = GetReportFullPathWithoutSuffix(machineFQDN, reportName, ".json");
            if (File.Exists(reportFullPath))
            {
                File.Delete(reportFullPath);
            }
        }

        /// <summary>
        /// Moves each -issues file onto the plain name when it exists. File.Move throws if the
        /// destination already exists, so execute deletes both names before running the script.
        /// </summary>
        public static void RenameHealthCheckReportForCLI(string machineFQDN, string reportName)
        {
            string reportFullPathSrc = GetReportFullPathWithoutSuffix(machineFQDN, reportName, "-issues.html");
            string reportFullPathDest = GetReportFullPathWithoutSuffix(machineFQDN, reportName, ".html");
            if (File.Exists(reportFullPathSrc))
            {
                File.Move(reportFullPathSrc, reportFullPathDest);
            }

            reportFullPathSrc = GetReportFullPathWithoutSuffix(machineFQDN, reportName, "-issues.json");
            reportFullPathDest = GetReportFullPathWithoutSuffix(machineFQDN, reportName, ".json");
            if (File.Exists(reportFullPathSrc))
            {
                File.Move(reportFullPathSrc, reportFullPathDest);
            }
        }
    }
}
