/*
 * Decides at startup whether the executable runs as a single GUI instance, a command line driven
 * by named parameters, a positional command line, or the GUI with data masking switched on.
 * OnStartup first extracts the health check bundles. Unless the first argument is the scheduled
 * check command, it then looks for another process of the same executable, brings that window
 * forward and exits. Named parameters go to CliUtil and finish through ExitWithErrors, while
 * positional commands go through enterCommandLineMode and exit with code 0. If no branch exits,
 * the app shows MainWindow, starts the background health check update and unpacks the CDC tool
 * when its zip exists.
 */
using ScoutUtil.Utils;
using ScoutUtil.Utils.HealthCheck;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using ScoutUtil.Utils.Common;
using ScoutUtil.Utils.DataMasking;
using ScoutUtil.Utils.DataMasking.Business;

namespace ScoutUI
{
    public partial class App : Application
    {
        /// <summary>
        /// Passed to ShowWindowAsync so that the other instance's window is restored to its normal
        /// size and position.
        /// </summary>
        private const int SW_SHOWNORMAL = 1;

        [DllImport("user32.dll")]
        static private extern bool FlashWindow(IntPtr hWnd, bool bInvert);

        [DllImport("User32.dll")]
        static private extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [DllImport("User32.dll")]
        static private extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Resolved once when App is constructed, and the property below only returns this cached
        /// value.
        /// </summary>
        private string _localMachineFQDN = CommonUtil.getLocalMachineFQDN();
        public string localMachineFQDN
        {
            get
            {
                return _localMachineFQDN;
            }
        }
        /// <summary>
        /// Detected once when App is constructed and kept in a public field.
        /// </summary>
        public ScoutUtil.Utils.TelemetryService.InstallationType installationType = ScoutUtil.Utils.TelemetryService.EnvironmentDetector.Detect();

        /// <summary>
        /// ShowWindowAsync only posts the show request, so this call does not wait for the other
        /// process to handle it before the window is moved to the foreground.
        /// </summary>
        static void handleRunningInstance(Process instance)
        {
            ShowWindowAsync(instance.MainWindowHandle, SW_SHOWNORMAL);
            SetForegroundWindow(instance.MainWindowHandle);
        }

        /// <summary>
        /// Returns reference of a running instance of scout if it exists
        /// </summary>
        /// <returns></returns>
        static Process getRunningInstance()
        {
            // Processes are matched by name first and then by the full executable path, so a
            // program with the same name elsewhere on disk is not treated as a running instance.
            // The first match is returned, or null if none is found.
            Process currentProcess = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(currentProcess.ProcessName);

            //Loop through the running processes in with same name   
            foreach (Process process in processes)
            {
                //Ignore the current process    
                if (process.Id != currentProcess.Id)
                {
                    //Make sure that the process is running from the exe file.    
                    if (process.MainModule.FileName == currentProcess.MainModule.FileName)
                    {
                        return process;
                    }
                }
            }
            return null;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                // Get Command-line arguments
                var arguments = Environment.GetCommandLineArgs();

                // Extract healthcheck collectors.
                HealthCheckUtil.ExtractHealthCheckBundles();

                // A scheduled health check run skips the single-instance check and proceeds even
                // while a GUI instance is open. Both sides are lowercased, so the comparison
                // ignores case.
                if (!(arguments.Length > 1 && arguments[1].ToLower() == HealthCheckConstants.ChcScheduleCommandName.ToLower()))
                {
                    // Multi-instance detect
                    Process instance = getRunningInstance();

                    if (instance != null)
                    {
                        Logging.Info("Instance for Scout already exist.");

                        // Flashes the taskbar button of the existing window, then restores it and
                        // brings it forward. This process then ends with exit code 0.
                        FlashWindow(instance.MainWindowHandle, true);
                        handleRunningInstance(instance);

                        //close this instance of the app.
                        Environment.Exit(0);
                        return;
                    }
                }

                // base.OnStartup raises the Startup event only after the duplicate check, so a
                // duplicate launch exits before that event fires.
                base.OnStartup(e);

                // Command-Line mode (parameter mode) detection
                //     Examples: Scout.exe /d -c path -n "CurCase" -s "info"
                var parameter = CliUtil.ParseParametersByName(arguments);
                
                // Any recognized named parameter switches to command line mode with console
                // output. ExitWithErrors then chooses the exit code from the returned error text
                // and the health check status.
                if (parameter.Count > 0)
                {
                    // Both Gui and Cli can operate by console outputs.
                    CliUtil.LogAction = (message) => Console.WriteLine(message);

                    var cliStatus = CliUtil.ExecuteCommandLine(parameter);

                    // ui mode is no longer needed since we pass  the execution in command line mode to the cli. 
                    ExitWithErrors(cliStatus);
                    return;
                }
                // Command-Line mode (position mode), Examples: Scout.exe OutputResult  or Scout.exe DataMasking bundlepath
                else
                {
                    int argumentsLength = arguments.Length;

                    if (argumentsLength > 1)
                    {
                        // Data masking with at most one extra argument stays in the GUI. With
                        // exactly three entries, for example "Scout.exe DataMasking bundlepath",
                        // arguments[2] is recorded as an existing bundle to mask again. Every
                        // other positional form, including data masking with more arguments, runs
                        // in enterCommandLineMode and then exits with code 0.
                        if (Arguments.IsDataMaskingCommand(arguments[1]) && argumentsLength <= 3)
                        {
                            // Data masking
                            Global.IsDataMaskingActivated = true;
                            Arguments.SaveDefalutArguments();

                            // re-data masking
                            if (argumentsLength == 3)
                            {
                                SetExistingScoutBundlePath(arguments[2]);
                            }
                        }
                        else
                        {
                            // Cli mode
                            enterCommandLineMode(arguments);

                            // Exit the program after cli command operations.
                            Environment.Exit(0);
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in this block, including one from bundle extraction or from
                // reading another process's module, is logged with its message only, and the
                // process exits with code 1 without showing a window.
                Logging.Error("Exceptions happened while executing OnStartup function :" + ex.Message);
                Environment.Exit(1);
                return;
            }

            // Regular UI mode
            {
                // Reached when Scout.exe is started with no arguments, or in GUI data masking
                // mode.
                new MainWindow().Show();

                // UI mode, check if health check needs updating.
                HealthCheckUtil.AutoUpdateBackground();
                Logging.Debug($"Extract cdc tool from {CdcUtil.CdcZipFullPath}.");
            }

            // The CDC tool is unpacked only when its zip is present. If the zip is missing, UI
            // mode still continues without the tool.
            if (File.Exists(CdcUtil.CdcZipFullPath))
            {
                CdcUtil.GetCdcTool();
            }
            
        }

        /// <summary>
        /// Non-empty error text or a script-error status gives ProgramError, and a CheckSuccess
        /// status gives Normal. Any other status gives LogicError, reported as issues found.
        /// Example: empty errors with status CheckSuccess leads to the Normal exit with the "no
        /// issues found" message.
        /// </summary>
        private void ExitWithErrors(string errors)
        {
            if (!string.IsNullOrEmpty(errors) || (HealthCheckUtil.CheckStatusCode.Equals(HealthCheckConstants.HealthCheckScriptResultCode_ScriptError)))
            {
                CliUtil.Exit(CliUtil.ExitCodes.ProgramError, errors);
            }
            else if (HealthCheckUtil.CheckStatusCode.Equals(HealthCheckConstants.HealthCheckScriptResultCode_CheckSuccess))
            {
                CliUtil.Exit(CliUtil.ExitCodes.Normal, "Execution completed with no issues found.");
            }
            else
            {
                CliUtil.Exit(CliUtil.ExitCodes.LogicError, "Execution completed with issues found.");
            }
        }

        /// <summary>
        /// The path is stored even when it is invalid. Only a nonexistent path ending in ".zip"
        /// (any case) logs an error and exits with code 0, and a nonexistent path without that
        /// suffix is kept as is.
        /// </summary>
        private void SetExistingScoutBundlePath(string argument)
        {
            Global.ExistingScoutBundlePath = argument;
            if (!File.Exists(Global.ExistingScoutBundlePath) && Global.ExistingScoutBundlePath.ToLower().EndsWith(".zip"))
            {
                Logging.Error("Invalid bundle file: " + Global.ExistingScoutBundlePath);
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Use commands here to manipulate scout.exe with command line. The options/arguments are PascalCase.
        /// </summary>
        /// <param name="machineType"></param>
        /// <param name="packageVersion"></param>
        /// <param name="fqdn"></param>
        /// <param name="inTimeStamp"></param>
        private void commandLineWithDifferentParams(string machineType, string packageVersion, string fqdn, string inTimeStamp = null)
        {
            // Each role keyword found as a case-insensitive substring adds one option, so several
            // can match. For example, "DDC and StoreFront" becomes "DDC, StoreFront" for the
            // health check. If no keyword matches, an error is logged and no check runs.
            List<String> options = new List<string>();
            var lowerMachineType = machineType.ToLower();

            // Verify Flag for Machine Type and HealthCheck Environment
            if (lowerMachineType.Contains("Windows VDA".ToLower()))
            {
                options.Add("VDA");
            }

            if (lowerMachineType.Contains("DDC".ToLower()))
            {
                options.Add("DDC");
            }

            if (lowerMachineType.Contains("License Server".ToLower()))
            {
                options.Add("License Server");
            }

            if (lowerMachineType.Contains("StoreFront".ToLower()))
            {
                options.Add("StoreFront");
            }

            if (options.Count > 0)
            {
                Logging.Debug("Enter Command line mode for Health Check");
                HealthCheckUtil.CommandLineHealthCheck(string.Join(", ", options.ToArray()), packageVersion, fqdn, inTimeStamp);
            }
            else
            {
                Logging.Error("Wrong type input for command line");
            }
        }

        /// <summary>
        /// Called only when there are at least two arguments. The data masking command is tested
        /// first, then the schedule command. Otherwise dispatch is by count: 3 entries mean
        /// collectlinuxvda, update, or a machine type plus FQDN. 4 entries give type, version and
        /// FQDN, and 5 add a timestamp. Any other count does nothing.
        /// </summary>
        private void enterCommandLineMode(string[] arguments)
        {
            Logging.Info("Enter command line mode for Scout");
            // Command line mode when argument length is larger than 1
            var argumentsLength = arguments.Length;

            // Data masking
            if (Arguments.IsDataMaskingCommand(arguments[1]))
            {
                Logging.Info("Enter DataMasking mode...");

                // Worker.Mask receives the whole argument array. A non-empty result is logged as
                // an error and the method returns, and the caller still exits with code 0.
                var result = Worker.Mask(arguments);

                // command line exit
                if (result != string.Empty)
                {
                    Logging.Error("Exit command line with error: " + result);
                    return;
                }
            }
            // Healthcheck related scheduled operations.
            else if (arguments[1].ToLower() == HealthCheckConstants.ChcScheduleCommandName.ToLower())
            {

                Logging.Debug("Enter in schedule checks");
                HealthCheckScheduleUtil.ExecuteScheduledCheckOnMachines(null);

            }
            // Collection related operations.
            else
            {
                if (argumentsLength == 3)
                {
                    // Collect linux logs.
                    if (arguments[1].ToLower() == "collectlinuxvda")
                    {
                        // Collects from the Linux VDA target named in arguments[2], using the
                        // wakeup and service ports from AppConfig.
                        LinuxVdaUtil.lvdaCollect(arguments[2], AppConfig.LinuxVDATelemetryWakeupPort, AppConfig.LinuxVDATelemetryServicePort);
                    }
                    else if (arguments[1].ToLower() == "update")
                    {
                        HealthCheckUtil.Cmdlet_AutoUpdateDiagnose_Update(arguments[2]);
                    }
                    else
                    {
                        // arguments[1] is the machine type text and arguments[2] the FQDN. The
                        // package version is the newest one reported by HealthCheckUtil.
                        commandLineWithDifferentParams(arguments[1], HealthCheckUtil.GetNewestHealthCheckVersion(),
                            arguments[2]);
                    }
                }
                else if (argumentsLength == 4)
                {
                    // Run Health Check
                    HealthCheckUtil.CommandLineHealthCheck(arguments[1], arguments[2], arguments[3]);
                }
                else if (argumentsLength == 5)
                {
                    HealthCheckUtil.CommandLineHealthCheck(arguments[1], arguments[2], arguments[3], arguments[4]);
                }
            }
        }

    }
}
