/*
 * Runs PowerShell pipelines, locally or on a named remote computer, and turns their output, error
 * stream and exceptions into plain results: booleans, strings, role lists, schedules and task
 * states. Most queries go through getPSCommand, which wraps a script in Invoke-Command so that one
 * code path serves both the local and the remote case. Calls that must honour a CancellationToken
 * run through InvokePS, which waits on either completion or cancellation. Each method creates and
 * disposes its own PowerShell instance, so no runspace state is shared between calls. Failures are
 * logged or journaled and reported as false, null, empty, -1 or None.
 */
using ScoutUtil.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Text;
using System.Threading;
using ScoutUtil.Utils.Common;
using ScoutUtil.Utils.Schedule;
using ScoutUtil.Utils.TelemetryService;

namespace ScoutUtil.Utils
{
    public static class PSUtils
    {

        /// <summary>
        /// Convenience overload that can never be cancelled.
        /// </summary>
        public static bool ExecutePSCommand(PSCommand command, string successString = null)
        {
            return ExecutePSCommand(command, CancellationToken.None, successString);
        }

        /// <summary>
        /// Success has two meanings. With no successString, the call succeeds when the error stream
        /// is empty after the run. With a successString, the error stream is ignored, and the call
        /// succeeds only if some output object's text contains that string, compared
        /// case-insensitively.
        /// </summary>
        public static bool ExecutePSCommand(PSCommand command, CancellationToken token, string successString = null)
        {
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    ps.Commands = command;
                    // Cancelling the token makes InvokePS throw OperationCanceledException, which
                    // the RuntimeException handler below does not catch, so it reaches the caller.
                    PSDataCollection<PSObject> outputCollection = InvokePS(ps, token);
                    if (String.IsNullOrEmpty(successString))
                    {
                        if (ps.Streams.Error.Count > 0)
                        {
                            // Only the first error record is logged, even if the run wrote
                            // several.
                            Logging.Error(ps.Streams.Error[0].Exception.Message, methodName:"ExecutePSCommand");

                            return false;
                        }
                        return true;
                    }
                    else
                    {
                        foreach (var result in outputCollection)
                        {
                            // A substring test against each object's ToString. For example,
                            // successString "ok" matches an output line "Status: OK".
                            if (result.ToString().IndexOf(successString, StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (RuntimeException ex)
            {
                Logging.Error(ex:ex, methodName:"ExecutePSCommand");
            }
            // Reached when a RuntimeException is thrown, or when a successString was given and no
            // output object contained it.
            return false;
        }


        /// <summary>
        /// Convenience overload that can never be cancelled.
        /// </summary>
        public static bool ExecutePSScript(string script, string successString = null)
        {
            return ExecutePSScript(script, CancellationToken.None, successString);
        }

        /// <summary>
        /// Passes named parameters to the script with no success string, so success depends only on
        /// an empty error stream.
        /// </summary>
        public static bool ExecutePSScript(string script, Dictionary<string, string> parameters)
        {
            return ExecutePSScript(script, CancellationToken.None, null, parameters);
        }

        /// <summary>
        /// Works like ExecutePSCommand, except that the pipeline is a script string. Each
        /// dictionary entry is bound to the script by parameter name.
        /// </summary>
        public static bool ExecutePSScript(string script, CancellationToken token, string successString = null, Dictionary<string, string> parameters=null)
        {
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    ps.AddScript(script);
                    if (parameters != null)
                    {
                        // AddParameters attaches to the script command added just above, so the
                        // keys must match the script's param names.
                        ps.AddParameters(parameters);
                    }
                    // Cancellation surfaces as OperationCanceledException, which is not caught
                    // here.
                    PSDataCollection<PSObject> outputCollection = InvokePS(ps, token);
                    if (String.IsNullOrEmpty(successString))
                    {
                        if (ps.Streams.Error.Count > 0)
                        {
                            Logging.Error(ps.Streams.Error[0].Exception.Message, methodName:"ExecutePSScript");
                            return false;
                        }
                        return true;
                    }
                    else
                    {
                        foreach (var result in outputCollection)
                        {
                            if (result.ToString().IndexOf(successString, StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (RuntimeException ex)
            {
                Logging.Error(ex:ex, methodName:"ExecutePSScript");

            }
            return false;
        }

        /// <summary>
        /// Returns every output object's text joined with single spaces. For example, outputs "a"
        /// and "b" give "a b". The result is empty when the error stream has any record or when a
        /// RuntimeException is thrown.
        /// </summary>
        public static string GetPSScriptOutput(string script)
        {
            string output = string.Empty;
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    ps.AddScript(script);
                    PSDataCollection<PSObject> outputCollection = InvokePS(ps, CancellationToken.None);
                    if (ps.Streams.Error.Count > 0)
                    {
                        Logging.Error(ps.Streams.Error[0].Exception.Message, methodName:"GetPSScriptOutput");
                        // Any error discards the output, even if the script also produced some.
                        return output;
                    }
                    else
                    {
                        output = string.Join(" ", outputCollection.Select(item => item.ToString()).ToArray());
                    }
                }
            }
            catch (RuntimeException ex)
            {
                Logging.Error(ex:ex, methodName:"GetPSScriptOutput");

            }
            return output;
        }

        /// <summary>
        /// Reads the InstallLocation value from a fixed HKLM registry key. The local case calls
        /// Get-ItemProperty directly, and the remote case runs the same query inside
        /// Invoke-Command.
        /// </summary>
        public static string GetTelemetryInstallDir(string remoteMachineName = null)
        {
            PSCommand command = new PSCommand();
            if (remoteMachineName == null)
            {
                command.AddCommand("Get-ItemProperty").AddParameter("Path",
                    "Registry::HKEY_LOCAL_MACHINE\\Software\\Obrotro\\Install\\TelemetryService").AddParameter("Name", "InstallLocation");
            }
            else
            {
                ScriptBlock block = ScriptBlock.Create("Get-ItemProperty -Path Registry::HKEY_LOCAL_MACHINE\\Software\\Obrotro\\Install\\TelemetryService  -Name InstallLocation");
                command.AddCommand("Invoke-Command").AddParameter("ComputerName", remoteMachineName).AddArgument(block);
            }

            string telemetryInstallDirectory = "";
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    ps.Commands = command;
                    Collection<PSObject> results = ps.Invoke();
                    // If several objects carry InstallLocation, the last one read wins. A
                    // non-string value becomes null through the as cast.
                    foreach (PSObject obj in results)
                    {
                        foreach (PSPropertyInfo prop in obj.Properties)
                        {
                            if (prop.Name == "InstallLocation")
                            {
                                telemetryInstallDirectory = prop.Value as string;
                            }
                        }
                    }
                    if (ps.Streams.Error.Count > 0)
                    {
                        // Rethrown so the catch block below handles stream errors the same way as
                        // exceptions.
                        throw ps.Streams.Error[0].Exception;
                    }
                }
            }
            catch (Exception ex)
            {
                if(UploadContext.journal!= null)
                        UploadContext.journal.AddMessage(nameof(PSUtils), "GetTelemetryInstallDir failed: {0}", ex.Message);
                // Only a remote lookup is reset to empty on failure. A local lookup keeps whatever
                // InstallLocation was already read before the error was rethrown.
                if (!string.IsNullOrEmpty(remoteMachineName))
                {
                    telemetryInstallDirectory = String.Empty;
                }
            }
            return telemetryInstallDirectory;
        }

        /// <summary>
        /// Finds the installed version by searching both the native and the Wow6432Node Uninstall
        /// registry keys for a DisplayName matching a wildcard pattern, then returns
        /// DisplayVersion. For a remote machine it first tries to start the service, and the result
        /// of that attempt does not change the flow.
        /// </summary>
        public static string GetTelemetryVersion(string remoteMachineName = null)
        {
            if (remoteMachineName != null)
            {
                TryStartRemoteTelemetryService(remoteMachineName);
            }
            string version = string.Empty;
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    string script = "@(Get-ItemProperty 'HKLM:\\Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\*',"
                        + "'HKLM:\\Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\*' | "
                        + "Where { $_.DisplayName -like 'Obrotro Telemetry Service*'}).DisplayVersion";

                    Logging.Debug("Ready to go check telemetry version!");
                    ps.Commands = getPSCommand(script, remoteMachineName);
                    if (ps.Streams.Error.Count > 0)
                    {
                        Logging.Error(ps.Streams.Error[0].Exception.Message, methodName:"GetTelemetryVersion");
                        return version;
                    }
                    // Only the first output object is used. An empty string is returned when
                    // nothing matched.
                    var result = ps.Invoke().FirstOrDefault();
                    if (result != null)
                    {
                        version = result.ToString();
                        return version;
                    }
                }
            }
            catch (Exception ex)
            {
                UploadContext.journal.AddMessage(nameof(PSUtils), "CheckTelemetryVersion failed: {0}", ex.Message);
            }
            return version;
        }
        /// <summary>
        /// Builds a multi-line script that starts the service named by
        /// Constants.OBROTRO_TELEMETRY_SERVICE, but only when its WMI StartMode is "Auto" and its
        /// status is not Running. The script runs on the remote machine through Invoke-Command.
        /// Failures are only logged at debug level.
        /// </summary>
        private static void TryStartRemoteTelemetryService(string remoteMachineName)
        {
            var psScript =
                    String.Join(Environment.NewLine, new[] {
                    "$ServiceName = '"+Constants.OBROTRO_TELEMETRY_SERVICE+"' ",
                    "$arrService = Get-Service -Name $ServiceName",
                    "$startMode = (Get-WmiObject -Class Win32_Service -Property StartMode -Filter \"Name = '$ServiceName'\").StartMode",
                    "if (\"Auto\" -ieq $startMode -and $arrService.Status -ne 'Running' ){ ",
                    "   Start-Service $ServiceName  } "});
            // The script text is joined with newlines so the if-block spans lines as written. Only
            // the service name is spliced in, from a constant.
            PSCommand command = new PSCommand();
            ScriptBlock scriptBlock = ScriptBlock.Create(psScript);
            command.AddCommand("Invoke-Command").AddParameter("ComputerName", remoteMachineName).AddArgument(scriptBlock);
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    ps.Commands = command;
                    ps.Invoke();
                }
            }
            catch (Exception ex)
            {
                Logging.Debug("try to start remote machine [" + remoteMachineName + "] Telemetry Service failed: " + ex.Message);
            }
        }

        /// <summary>
        /// A local machine counts as reachable without any check. For a remote machine,
        /// Invoke-WmiMethod is called on win32_process, and an empty result is treated as failure.
        /// When it fails, the ref outputs are filled with resource texts that tell an access-denied
        /// error apart from any other WMI failure.
        /// </summary>
        public static bool IsWMINoFirewall(ref string statusText, ref string fix,string remoteMachineName = null)
        {
            PSCommand command = new PSCommand();
            if (remoteMachineName == null)
            {
                return true;
            }

            command.AddCommand("Invoke-WmiMethod").AddParameter("Path", "win32_process").AddParameter("ComputerName", remoteMachineName).AddParameter("Name", "create");
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    ps.Commands = command;
                    var actionResult = ps.Invoke();
                    if (actionResult.Count == 0)
                    {
                        PSDataCollection<ErrorRecord> error = ps.Streams.Error;
                        // The failure is classified by searching the first error record's text for
                        // "Access is denied". Every other error, including an empty error stream,
                        // maps to the firewall texts.
                        if (error.Count > 0 && error[0].ToString().Contains("Access is denied"))
                        {
                            statusText = Resources.RowStatusRemoteAccess;
                            fix = Resources.RowFixRemoteAccess;
                        }
                        else
                        {
                            statusText = Resources.RowStatusWMIFireWall;
                            fix = Resources.RowFixWMIFireWall;
                        }
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                UploadContext.journal.AddMessage(nameof(PSUtils), "WMI firewall check failed: {0}", ex.Message);
                Logging.Error("WMI firewall check failed: " + ex.Message, methodName:"IsWMINoFirewall");
                // On an exception, statusText and fix keep the values the caller passed in.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Queries Win32_OperatingSystem, directly for the local machine or through Invoke-Command
        /// for a remote one. Any returned object means WMI answered. An empty result fills the ref
        /// outputs with either the access-denied texts or the general WMI texts.
        /// </summary>
        public static bool IsWMIReachable(ref string statusText, ref string fix, string remoteMachineName = null)
        {
            PSCommand command = new PSCommand();
            if (remoteMachineName == null)
            {
                // ErrorVariable only names a PowerShell variable. The outcome here is judged from
                // the result count and the error stream instead.
                command.AddCommand("Get-WmiObject").AddArgument("Win32_OperatingSystem").AddParameter("ErrorVariable", "errVal");
            }
            else
            {
                ScriptBlock block = ScriptBlock.Create("Get-WmiObject Win32_OperatingSystem -ErrorVariable errVal");
                command.AddCommand("Invoke-Command").AddParameter("ComputerName", remoteMachineName).AddArgument(block);
            }
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    ps.Commands = command;
                    var actionResult = ps.Invoke();
                    if (actionResult.Count == 0)
                    {
                        PSDataCollection<ErrorRecord> error = ps.Streams.Error;
                        if (error.Count > 0 && error[0].ToString().Contains("Access is denied"))
                        {
                            statusText = Resources.RowStatusRemoteAccess;
                            fix = Resources.RowFixRemoteAccess;
                        }
                        else { 
                            statusText = Resources.RowStatusWMI;
                            fix = Resources.RowFixWMI;
                        }
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                UploadContext.journal.AddMessage(nameof(PSUtils), "WMI check failed: {0}", ex.Message);
                Logging.Error("WMI check failed: " + ex.Message, methodName:"IsWMIReachable");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null on any error. Returns a schedule set to Off when call-home is disabled.
        /// Otherwise returns a schedule filled from Get-ObrotroCallHomeSchedule. Both queries reuse
        /// one PowerShell instance, so the error stream checked after the second Invoke also holds
        /// anything the first one wrote.
        /// </summary>
        public static UploadSchedule GetScheduleStatus(string remoteMachineName = null)
        {
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    bool upEnabled = false;
                    ps.Commands = getPSCommand("Get-ObrotroCallHome", remoteMachineName);
                    foreach (PSObject obj in ps.Invoke())
                    {
                        // Only a boolean IsEnabled is taken, and if several objects come back, the
                        // last one wins. A missing or non-boolean value leaves call-home treated
                        // as disabled.
                        if (obj.Properties["IsEnabled"].Value is bool)
                        {
                            upEnabled = (bool)obj.Properties["IsEnabled"].Value;
                        }
                    }
                    if (ps.Streams.Error.Count > 0)
                    {
                        Logging.Error(ps.Streams.Error[0].Exception.Message, methodName:"GetScheduleStatus");
                        return null;
                    }

                    // On the enabled path, the schedule's fields are filled in place by
                    // setScheduleStatus for each returned object, so a later object overwrites an
                    // earlier one.
                    UploadSchedule schedule = new UploadSchedule();
                    if (upEnabled)
                    {
                        ps.Commands = getPSCommand("Get-ObrotroCallHomeSchedule", remoteMachineName);
                        foreach (PSObject result in ps.Invoke())
                        {
                            // A returned object whose StartTime is not a TimeSpan makes the whole
                            // lookup return null.
                            if (setScheduleStatus(schedule, result) == null)
                            {
                                return null;
                            }
                        }
                        if (ps.Streams.Error.Count > 0)
                        {
                            Logging.Error(ps.Streams.Error[0].Exception.Message, methodName:"GetScheduleStatus");
                            return null;
                        }
                        else
                            return schedule;
                    }
                    else
                    {
                        schedule.frequency = ScheduleFrequency.Off;
                        return schedule;
                    }
                }
            }
            catch (RuntimeException ex)
            {
                Logging.Error(String.Format("GetSchedule failed: {0}", ex.Message), methodName:"GetScheduleStatus");
                UploadContext.journal.AddMessage(nameof(PSUtils), "GetSchedule failed: {0}", ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Always wraps cmdText in a script block run by Invoke-Command. Adding ComputerName makes
        /// it run remotely, while leaving it out runs it in the local session. Callers can append
        /// ArgumentList afterwards, because AddParameter applies to this last command.
        /// </summary>
        private static PSCommand getPSCommand(string cmdText, string machineName = null)
        {
            ScriptBlock block = ScriptBlock.Create(cmdText);
            PSCommand command = new PSCommand();
            if (machineName == null)
            {
                command.AddCommand("Invoke-Command").AddArgument(block);
            }
            else
            {
                command.AddCommand("Invoke-Command").AddParameter("ComputerName", machineName).AddArgument(block);
            }
            return command;
        }

        /// <summary>
        /// Copies UploadFrequency, DayOfWeek and StartTime from one result object into schedule,
        /// which is changed in place and also returned. Null is returned only when StartTime is not
        /// a TimeSpan.
        /// </summary>
        public static UploadSchedule setScheduleStatus(UploadSchedule schedule, PSObject result)
        {
            string frequncy = result.Properties["UploadFrequency"].Value.ToString();
            string dayOfWeek = result.Properties["DayOfWeek"].Value.ToString();
            TimeSpan startTime;

            // A boxed TimeSpan passes this test, but a null or missing value does not.
            if (result.Properties["StartTime"].Value is TimeSpan?)
            {
                startTime = (TimeSpan)result.Properties["StartTime"].Value;
            }
            else
            {
                return null;
            }

            // if set as weekly
            if (frequncy.Equals("Weekly"))
            {
                schedule.frequency = ScheduleFrequency.Weekly;
                // The day name is parsed case-insensitively into DayOfWeek and stored as its
                // number. For example, "Tuesday" becomes 2, because Sunday is 0. A name Enum.Parse
                // cannot read throws ArgumentException.
                schedule.day = (int)(DayOfWeek)Enum.Parse(typeof(DayOfWeek), dayOfWeek, true);
            }
            else if (frequncy.Equals("Daily"))
            {
                schedule.frequency = ScheduleFrequency.Daily;
            }
            // Only whole hours and minutes are kept. For example, a StartTime of 14:30:45 gives
            // hour 14 and minute 30.
            schedule.hour = startTime.Hours;
            schedule.minute = startTime.Minutes;

            return schedule;
        }

        /// <summary>
        /// Reads the LocalAppData environment entry, locally or through Invoke-Command on the
        /// remote machine. The entry's Value property holds the path. The result is empty when
        /// nothing is returned or when an exception is thrown, and the error stream is not
        /// consulted.
        /// </summary>
        public static string GetLocalAppDataDir(string remoteMachineName = null)
        {
            PSCommand command = new PSCommand();
            if (remoteMachineName == null)
            {
                command.AddCommand("Get-ChildItem").AddArgument(@"Env:LocalAppData");
            }
            else
            {
                ScriptBlock block = ScriptBlock.Create("Get-ChildItem Env:LocalAppData");
                command.AddCommand("Invoke-Command").AddParameter("ComputerName", remoteMachineName).AddArgument(block);
            }

            string localAppDataDirectory = "";
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    ps.Commands = command;
                    Collection<PSObject> results = ps.Invoke();
                    foreach (PSObject obj in results)
                    {
                        foreach (PSPropertyInfo prop in obj.Properties)
                        {
                            if (prop.Name == "Value")
                            {
                                localAppDataDirectory = prop.Value as string;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UploadContext.journal.AddMessage(nameof(PSUtils), "GetLocalAppDataDir failed: {0}", ex.Message);
                Logging.Error("GetLocalAppDataDir failed: " + ex.Message, methodName:"GetLocalAppDataDir");
            }

            return localAppDataDirectory;

        }

        /// <summary>
        /// Starts the pipeline asynchronously and blocks until it finishes or the token is
        /// cancelled, whichever comes first. CancellationToken.None never signals, so with it this
        /// simply waits for completion. On cancellation the pipeline is stopped first, and then
        /// OperationCanceledException is thrown instead of returning output.
        /// </summary>
        public static PSDataCollection<PSObject> InvokePS(PowerShell ps, CancellationToken cancel)
        {
            var asyncResult = ps.BeginInvoke();
            //Wait for Cancellation or invoking complete
            WaitHandle.WaitAny(new[] { asyncResult.AsyncWaitHandle, cancel.WaitHandle });
            if (cancel.IsCancellationRequested)
            {
                // Stopping the pipeline before throwing keeps it from running on after the caller
                // has given up.
                ps.Stop();
            }
            cancel.ThrowIfCancellationRequested();
            // EndInvoke collects the output. It may also rethrow a terminating error raised by the
            // script.
            return ps.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Launch the url
        /// </summary>
        /// <param name="url">webpage url</param>
        public static void LaunchUrl(string url)
        {
            // Used when url is null or empty.
            string defaultWebAddress = @"https://support.vendor.example/article/CTX130147";
            // The journal is null-checked here, so launching works even before
            // UploadContext.journal is set up.
            UploadContext.journal?.AddMessage(System.Reflection.MethodBase.GetCurrentMethod().Name, "Load Support Article {0}", defaultWebAddress);
            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    //Using default url
                    Process.Start(defaultWebAddress);
                }
                else
                {
                    Process.Start(url);
                }
            }
            catch (Exception e)
            {
                UploadContext.journal?.AddMessage(System.Reflection.MethodBase.GetCurrentMethod().Name, "Failed to open url: {0} , threw {1}",
                   url, e.Message);
            }
        }



        /// <summary>
        /// Explore the folder specified with 'filePath'
        /// </summary>
        /// <param name="filePath">file path</param>
        public static void ExploreFile(string filePath)
        {
            try
            {
                // A relative path is resolved against the process's current directory, so Explorer
                // receives an absolute path.
                filePath = Path.GetFullPath(filePath);
                // The /select switch opens the containing folder with the item highlighted. The
                // path is quoted so that spaces survive.
                Process.Start("explorer.exe", string.Format("/select,\"{0}\"", filePath));
            }
            catch (Exception e)
            {
                Logging.Error("Fail to open filepath with exception" + e.Message, methodName:"ExploreFile");
            }

        }

        /// <summary>
        /// Returns the major PowerShell version of the target session, read from $PSVersionTable.
        /// The result is -1 when there is no output, an error or an exception, including output
        /// that int.Parse cannot read.
        /// </summary>
        public static int CheckPSVersion(string remoteMachineName = null)
        {
            Logging.Debug("Ready to go check PS version!");
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    string script = "$PSVersionTable.PSVersion.Major";
                    ps.Commands = getPSCommand(script, remoteMachineName);
                    if (ps.Streams.Error.Count > 0)
                    {
                        Logging.Error(ps.Streams.Error[0].Exception.Message, methodName:"CheckPSVersion");
                        return -1;
                    }
                    var result = ps.Invoke().FirstOrDefault();
                    if (result != null)
                    {
                        return int.Parse(result.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                UploadContext.journal.AddMessage(nameof(PSUtils), "CheckPSVersion failed: {0}", ex.Message);
                Logging.Error("CheckPSVersion failed", ex, "CheckPSVersion");
            }
            return -1;
        }

        /// <summary>
        /// Moves sourcePath to targetName with -Force. For a remote machine, both paths are passed
        /// through ArgumentList to the script block's param list rather than being spliced into the
        /// script text. The result is true once Invoke returns without throwing, because the error
        /// stream is not read.
        /// </summary>
        public static bool RenameFile(string sourcePath, string targetName, string machineName = null)
        {
            PSCommand command = new PSCommand();

            try
            {
                if (machineName == null)
                {
                    command.AddCommand("Move-Item");
                    command.AddParameter("Force");
                    command.AddParameter("Path", sourcePath);
                    command.AddParameter("Destination", targetName);

                }
                else
                {
                    ScriptBlock block = ScriptBlock.Create("param($sourcePath, $targetName) Move-Item -Force -Path $sourcePath -Destination $targetName");
                    command.AddCommand("Invoke-Command").AddParameter("ComputerName", machineName).AddArgument(block)
                        .AddParameter("ArgumentList", new object[] { sourcePath, targetName });
                }
                using (PowerShell ps = PowerShell.Create())
                {
                    ps.Commands = command;
                    ps.Invoke();
                    return true;
                }
            }
            catch (Exception ex)
            {
                UploadContext.journal.AddMessage(nameof(PSUtils), "RenameFile failed: {0}", ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Runs the role-detection script stored as UTF-8 bytes in the resources and matches its
        /// joined output against role tags in a fixed order: "DDC", then "VDA", "SF" and "PVS".
        /// Only the first tag found is returned, or None if none is found.
        /// </summary>
        public static InstallationType GetRemoteMachineRole(string machineName)
        {
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    string script = Encoding.UTF8.GetString(Resources.DetectMachineRole);
                    ps.Commands = getPSCommand(script, machineName);
                    PSDataCollection<PSObject> dataCollection = InvokePS(ps, CancellationToken.None);
                    if (dataCollection.Count > 0)
                    {
                        string output = string.Join(" ", dataCollection.Select(item => item.ToString()).ToArray());
                        // When the output splits on '|' into exactly three pieces, the middle
                        // piece is dropped before matching. For example, "A|B|C" becomes "AC". Any
                        // other piece count leaves the output unchanged.
                        var group = output.Split("|".ToCharArray());
                        if (group.Length == 3)
                        {
                            output = group[0] + group[2];
                        }
                        // Matching is by substring, so a tag anywhere in the text counts.
                        if (output.Contains("DDC")) //contains DDC
                        {
                            return InstallationType.XDDDC;
                        }
                        else if (output.Contains("VDA"))
                        {
                            return InstallationType.XDVDA;
                        }
                        else if (output.Contains("SF"))
                        {
                            return InstallationType.StoreFront;
                        }
                        else if (output.Contains("PVS"))
                        {
                            return InstallationType.PVS;
                        }
                    }
                }
            }
            catch (RuntimeException ex)
            {
                Logging.Error(ex:ex, methodName:"GetRemoteMachineRole");
            }
            return InstallationType.None;
        }

        /// <summary>
        /// Like GetRemoteMachineRole, but returns every role tag found instead of only the first.
        /// context is both an input and an output. "DetectDeploymentType" turns on the script's
        /// connector detection, and "GetListOfDDCs" makes context receive the middle piece of a
        /// three-piece output.
        /// </summary>
        public static List<InstallationType> GetMachineRoles(string machineName, bool isLocalMachine, ref string context)
        {
            List<InstallationType> roles = new List<InstallationType>();
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    string script = Encoding.UTF8.GetString(Resources.DetectMachineRole);
                    if (context == "DetectDeploymentType")
                    {
                        // The flag is switched by exact text replacement, so the change only takes
                        // effect if the script contains that assignment spelled exactly this way.
                        script = script.Replace("$DetectConnector = $false", "$DetectConnector = $true");
                    }
                    ps.Commands = getPSCommand(script, machineName);

                    PSDataCollection<PSObject> dataCollection = InvokePS(ps, CancellationToken.None);
                    if (dataCollection.Count > 0)
                    {
                        string output = string.Join(" ", dataCollection.Select(item => item.ToString()).ToArray());
                        var group = output.Split("|".ToCharArray());
                        if (group.Length == 3)
                        {
                            output = group[0] + group[2];
                            if (context == "GetListOfDDCs") // for GetListOfDDCs
                            {
                                // context is overwritten only when the output has exactly three
                                // '|' pieces. Otherwise the caller gets its own "GetListOfDDCs"
                                // value back.
                                context = group[1];
                            }
                        }
                        Dictionary<string, InstallationType> roleDictionary = new Dictionary<string, InstallationType>();
                        roleDictionary.Add("DDC", InstallationType.XDDDC);
                        roleDictionary.Add("VDA", InstallationType.XDVDA);
                        roleDictionary.Add("SF", InstallationType.StoreFront);
                        roleDictionary.Add("PVS", InstallationType.PVS);
                        roleDictionary.Add("Connector", InstallationType.XDConnector);

                        foreach (string role in roleDictionary.Keys)
                        {
                            // Each tag is tested independently, so a machine can report several
                            // roles. An empty list means no output, no match, or a
                            // RuntimeException.
                            if (output.Contains(role))
                            {
                                roles.Add(roleDictionary[role]);
                            }
                        }
                    }
                }
            }
            catch (RuntimeException ex)
            {
                Logging.Error(ex:ex, methodName:"GetMachineRoles");
            }
            return roles;
        }


        /// <summary>
        /// Reads the ConsoleTargetDir registry value on the target machine. The result is null when
        /// the first output object is missing or when a RuntimeException is thrown. Cancellation
        /// throws OperationCanceledException to the caller.
        /// </summary>
        public static string GetPVSConsoleTargetDir(string machineName, CancellationToken token)
        {
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    string registryQuery = "(Get-ItemProperty -Path Registry::HKEY_LOCAL_MACHINE\\SOFTWARE\\obrotro\\ProvisioningServices -Name ConsoleTargetDir).ConsoleTargetDir";
                    ps.Commands = getPSCommand(registryQuery, machineName);
                    var result = InvokePS(ps, token);
                    if (result.Count > 0 && result[0] != null)
                    {
                        return result[0].ToString();
                    }
                }

            }
            catch (RuntimeException ex)
            {
                Logging.Error("GetPVSConsoleTargetDir exception: " + ex.Message, methodName:"GetPVSConsoleTargetDir");
            }
            return null;
        }
        /// <summary>
        /// Imports the snap-in DLL from snapInLocation, then reads the task's numeric State. The
        /// values 0, 1 and 2 map to Started, Cancelled and Completed. Any other number, no output,
        /// or a RuntimeException gives Unknown.
        /// </summary>
        public static PVSCollectionState GetPVSTaskState(string snapInLocation, int taskId, string machineName, CancellationToken token)
        {
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    string cmdText = "param($snapInLocation, $taskId) Import-Module \"$snapInLocation\\Obrotro.PVS.SnapIn.dll\"; Get-PvsTask -TaskId $taskId";
                    ps.Commands = getPSCommand(cmdText, machineName);
                    // ArgumentList attaches to the Invoke-Command built by getPSCommand, binding
                    // in order to param($snapInLocation, $taskId).
                    ps.Commands.AddParameter("ArgumentList", new object[] { snapInLocation, taskId });

                    var result = InvokePS(ps, token);
                    if (result.Count > 0 && result[0] != null)
                    {
                        switch (int.Parse(result[0].Properties["State"].Value.ToString()))
                        {
                            case 0: return PVSCollectionState.Started;
                            case 1: return PVSCollectionState.Cancelled;
                            case 2: return PVSCollectionState.Completed;
                        }
                    }

                }
            }
            catch (RuntimeException ex)
            {
                Logging.Error("GetPVSTaskState exception: " + ex.Message, methodName:"GetPVSTaskState");
            }
            return PVSCollectionState.Unknown;
        }

        /// <summary>
        /// Stops the task with the same import-then-call pattern as GetPVSTaskState. Success means
        /// the error stream stayed empty after the run.
        /// </summary>
        public static bool StopPvsTask(string snapInLocation, int taskId, string machineName)
        {
            try
            {
                using (PowerShell ps = PowerShell.Create())
                {
                    string cmdText = "param($snapInLocation, $taskId) Import-Module \"$snapInLocation\\Obrotro.PVS.SnapIn.dll\"; Stop-PvsTask -TaskId $taskId";
                    ps.Commands = getPSCommand(cmdText, machineName);
                    ps.Commands.AddParameter("ArgumentList", new object[] { snapInLocation, taskId });
                    InvokePS(ps, CancellationToken.None);
                    if (ps.Streams.Error.Count == 0)
                    {
                        return true;
                    }
                    else
                    {
                        Logging.Error("StopPvsTask Exception: " + ps.Streams.Error[0].Exception.Message, methodName:"StopPvsTask");
                    }

                }
            }
            catch (RuntimeException ex)
            {
                Logging.Error("StopPvsTask exception: " + ex.Message, methodName:"StopPvsTask");
            }
            return false;

        }

        /// <summary>
        /// Fills osInfo with "&lt;OS name&gt;-&lt;Version&gt;" and hardwareSpec with
        /// "&lt;Manufacturer&gt;-&lt;Model&gt;". Both queries run one after the other on the same
        /// PowerShell instance. Either ref output stays unchanged when its query returns nothing,
        /// and the method still returns true unless an exception is thrown.
        /// </summary>
        public static bool GetMachineInfo(ref string osInfo, ref string hardwareSpec, string remoteMachineName = null)
        {
            try
            {
                PSCommand getMachineName = getPSCommand("Get-WMIObject win32_OperatingSystem | select-Object Name, Version", remoteMachineName);
                PSCommand getMachineModel = getPSCommand("Get-CimInstance -Class CIM_ComputerSystem | Select-Object Manufacturer, Model ", remoteMachineName);
                using (PowerShell ps = PowerShell.Create())
                {
                    ps.Commands = getMachineName;
                    var result = ps.Invoke().FirstOrDefault();
                    if (result != null)
                    {
                        string machineName = result.Properties["Name"].Value.ToString();
                        // Only the text before the first '|' is kept. For example, a Name of
                        // "X|Y|Z" becomes "X".
                        machineName = machineName.Split(new char[] { '|' }, 2)[0];
                        osInfo = machineName + "-" + result.Properties["Version"].Value.ToString();
                    }
                    // Assigning Commands replaces the first query, so the second Invoke runs only
                    // the model query.
                    ps.Commands = getMachineModel;
                    result = ps.Invoke().FirstOrDefault();
                    if (result != null)
                    {
                        hardwareSpec = result.Properties["Manufacturer"].Value.ToString() + "-" + result.Properties["Model"].Value.ToString();
                    }
                    Logging.Debug(string.Format("Get machine info:{0} {1}", osInfo, hardwareSpec));
                }
                return true;
            }
            catch (Exception ex)
            {
                Logging.Error("GetMachineInfo: " + ex.Message, methodName:"GetMachineInfo");
                return false;
            }
        }

      
    }

 
}
