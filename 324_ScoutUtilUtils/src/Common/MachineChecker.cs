/*
 * Checks run against a local or remote machine before collection: ping reachability, PowerShell
 * version, the local application data folder, the telemetry install folder and the telemetry
 * version. Each check returns true on success. On failure it fills the caller's statusText and fix
 * through ref parameters from Properties.Resources or HealthCheckBrandingUtil, and leaves them
 * unchanged on success. Ping and the version check pass the local machine outright. Other lookups
 * go through PSUtils with the machine name, or null for the local machine.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.RegularExpressions;
using ScoutUtil.Utils.HealthCheck;

namespace ScoutUtil.Utils.Common
{
    public static class MachineChecker
    {
        //for XDPing
        public static bool Ping(bool isLocalMachine, string machineName, ref string statusText, ref string fix)
        {
            if (isLocalMachine)
            {
                return true;
            }
            Ping ping = new Ping();

            try
            {
                // Only an IPStatus.Success reply passes; any other status, or an exception, which
                // is logged, falls through to the failure texts.
                if (ping.Send(machineName).Status == IPStatus.Success)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logging.Error("Ping failed for machine " + machineName, ex);
            }

            statusText = HealthCheckBrandingUtil.StatusPing;
            fix = Properties.Resources.RowFixPing;

            Logging.Warning("Scout cannot reach the machine: " + machineName + ", make sure the machine is powered on.");
            return false;
        }

        public static bool CheckPowershellVersion(bool isLocalMachine, string machineName, ref string statusText, ref string fix)
        {
            int num = PSUtils.CheckPSVersion(isLocalMachine ? null : machineName);
            // Versions above 2 pass; -1 gets the network status and fix, and any other value gets
            // the PowerShell status and fix.
            if (num > 2)
            {
                return true;
            }
            if (num == -1)
            {
                statusText = Properties.Resources.RowStatusNetwork;
                fix = Properties.Resources.RowFixNetwork;
            }
            else
            {
                statusText = HealthCheckBrandingUtil.StatusPS;
                fix = Properties.Resources.RowFixPS;
            }

            return false;
        }

        public static bool CheckLocalAppDataDir(bool isLocalMachine, string machineName, ref string localAppDataPath, ref string statusText, ref string fix)
        {
            string text = isLocalMachine ? PSUtils.GetLocalAppDataDir(null) : PSUtils.GetLocalAppDataDir(machineName);
            bool result;
            if (!string.IsNullOrEmpty(text))
            {
                // A non-empty path must also exist: locally through Directory.Exists, remotely
                // through a drive share path.
                if (MachineChecker.CheckLocalAppDataDirExists(isLocalMachine, machineName, text))
                {
                    localAppDataPath = text;
                    result = true;
                    return result;
                }
                // When the path is known but cannot be reached, a remote machine gets the file and
                // printer sharing fix and the local one gets the folder fix; an empty path always
                // gets the folder fix.
                fix = (isLocalMachine ? Properties.Resources.RowFixLocalAppDataDir : Properties.Resources.RowFixFileAndPrinterSharing);
            }
            else
            {
                fix = Properties.Resources.RowFixLocalAppDataDir;
            }
            statusText = Properties.Resources.RowStatusLocalAppDataDir;
            result = false;
            return result;
        }

        public static bool CheckLocalAppDataDirExists(bool isLocalMachine, string machineName, string localAppDataPath)
        {
            bool result;
            if (isLocalMachine)
            {
                result = Directory.Exists(localAppDataPath);
            }
            else
            {
                string text = "";
                Regex regex = new Regex("^[a-z]:\\\\", RegexOptions.IgnoreCase);
                if (regex.IsMatch(localAppDataPath))
                {
                    text = localAppDataPath.Replace(":", "$");
                    if (text.EndsWith("\\"))
                    {
                        text = text.TrimEnd(new char[]
                        {
                            '\\'
                        });
                    }
                }
                result = Directory.Exists(string.Format("\\\\{0}\\{1}", machineName, text));
            }
            return result;
        }
        public static bool CheckTelemetryInstallDir(bool isLocalMachine, string machineName, ref string telemetryInstallLocation, ref string statusText, ref string fix)
        {
            // Success means PSUtils returned a non-empty folder, which is copied out; whether the
            // folder exists is not checked here.
            string text = isLocalMachine ? PSUtils.GetTelemetryInstallDir(null) : PSUtils.GetTelemetryInstallDir(machineName);
            if (!string.IsNullOrEmpty(text))
            {
                telemetryInstallLocation = text;
                return true;
            }
            statusText = Properties.Resources.RowStatusTelemetry;
            fix = Properties.Resources.RowFixTelemetry;
            return false;
        }
        public static string GetTelemetryVersionInScoutFolder(string scoutPath = null)
        {
            string result;
            try
            {
                if (scoutPath == null)
                {
                    // Defaults to the executing assembly's folder, and the version is read from
                    // TelemetryModule\Telemetry.dll beneath it; a missing file or other error
                    // returns an empty string.
                    scoutPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
                result = FileVersionInfo.GetVersionInfo(scoutPath + "\\TelemetryModule\\Telemetry.dll").ProductVersion;
                return result;
            }
            catch (Exception ex)
            {
                Logging.Error("Check Telemetry Version in local Scout folder failed: " + ex.Message);
            }
            result = string.Empty;
            return result;
        }
        public static bool CompareTelemetryVersion(string localVersionInScoutFodler, string version)
        {
            // A missing version passes the check rather than blocking it; only an empty string
            // counts as missing, and a malformed string throws from the Version constructor.
            if (version == string.Empty || localVersionInScoutFodler == string.Empty)
            {
                Logging.Error("Cannot get remote or local telemetry version");
                return true;
            }
            Version version2 = new Version(version);
            Version version3 = new Version(Constants.MINIMUM_REMOTE_VERSION);
            // A remote version at or above Constants.MINIMUM_REMOTE_VERSION passes without
            // consulting the local copy.
            int num = version2.CompareTo(version3);
            if (num >= 0)
            {
                Logging.Debug("Remote telemetry version " + version2 + " is newer than or equal to 3.12");
                return true;
            }
            Version version4 = new Version(localVersionInScoutFodler);
            // Below the minimum, only a remote version older than the local copy fails; e.g.
            // remote 1.2 against local 1.3, both under the minimum, compares negative and returns
            // false.
            int num2 = version2.CompareTo(version4);
            if (num2 > 0)
            {
                Logging.Debug("Remote telemetry version is newer than local telemetry version");
                return true;
            }
            if (num2 < 0)
            {
                Logging.Debug("Remote telemetry version is older than local telemetry version");
                return false;
            }
            Logging.Debug("Remote telemetry version is equal to local telemetry version");
            return true;
        }
        public static bool CheckTelemetryVersion(bool isLocalMachine, string machineName, ref string statusText, ref string fix)
        {
            if (isLocalMachine)
            {
                return true;
            }
            string telemetryVersion = PSUtils.GetTelemetryVersion(machineName);
            Logging.Debug("Remote telemetry version: " + telemetryVersion);
            string telemetryVersionInScoutFolder = MachineChecker.GetTelemetryVersionInScoutFolder(null);
            Logging.Debug("Local telemetry version under Scout folder: " + telemetryVersionInScoutFolder);
            bool result = MachineChecker.CompareTelemetryVersion(telemetryVersionInScoutFolder, telemetryVersion);
            if (!result)
            {
                statusText = Properties.Resources.RowStatusTelemetryVersion;
                fix = string.Format(Properties.Resources.RowFixTelemetryVersion, new object[0]);
            }
            return result;
        }
    }
}
