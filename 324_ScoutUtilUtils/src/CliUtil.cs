/*
 * Turns command-line arguments into lowercase key/value pairs, checks their names and values, adds
 * defaults for missing optional ones, and passes the list to a replaceable static handler.
 * ExecuteCommandLine holds a machine-wide named mutex for the whole run and goes through a fixed
 * order: name check, value check, usage reporting, default filling, then the handler. The same
 * class also sets up usage collection (CEIP) and reports to it, turns that collection on or off,
 * prints help, updates and extracts scripts, and ends the process. All console output goes through
 * the shared static LogAction, and the static Handler chooses what a run does.
 */
#region Imports

using System;
using System.Diagnostics;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using ScoutUtil.Utils.HealthCheck;
using ScoutUtil.Utils.Common;
using System.Threading;
using System.Threading.Tasks;

#endregion

namespace ScoutUtil.Utils
{
    /// <summary>
    /// Holds only static members, so Handler and LogAction are process-wide state shared by every
    /// caller.
    /// </summary>
    public class CliUtil
    {
        /// <summary>
        /// Handler type
        /// </summary>
        public static CliHandler Handler { get; set; } = new HealthCheckCliHandler();

        /// <summary>
        /// When this is null, LogConsole drops messages without any error, and that includes the
        /// help text and exit messages.
        /// </summary>
        public static Action<string> LogAction { get; set; }

        /// <summary>
        /// Every user-facing message goes through this method, so one LogAction assignment sends
        /// all of them wherever the caller wants.
        /// </summary>
        public static void LogConsole(string message)
        {
            LogAction?.Invoke(message);
        }

        /// <summary>
        /// Execute gets the list after validation and default filling, and ExecuteCommandLine
        /// returns its result string unchanged.
        /// </summary>
        public abstract class CliHandler
        {
            public abstract string Execute(List<KeyValuePair<string, string>> parameters);
        }

        /// <summary>
        /// These values are cast to int both for Environment.Exit in Exit and for the exit-code
        /// list printed by Help.
        /// </summary>
        public enum ExitCodes
        {
            Normal = 0,
            LogicError = 1,
            ProgramError = 2
        }

        /// <summary>
        /// Tokens before startIndex are skipped (with the default 1, token 0 is skipped). Any token
        /// in a key position that lacks a leading "-" throws away everything parsed so far and
        /// returns an empty list, which IsHelpCommand treats as a request for help. Example:
        /// ["app","-MachineFQDN","Host.A","-SkipAdminCheck"] gives ("machinefqdn", formatted
        /// "host.a") and ("skipadmincheck", formatted "1"). Repeated keys are all kept.
        /// </summary>
        public static List<KeyValuePair<string, string>> ParseParametersByName(string[] arguments, int startIndex = 1)
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

            for (int i = startIndex; i < arguments.Length; i++)
            {
                string key = arguments[i];
                if (!key.StartsWith("-"))
                {
                    return new List<KeyValuePair<string, string>>();
                }

                string value;
                // A key with no value after it, because it is the last token or the next token
                // starts with "-", is a switch and gets "1". This also means a value starting with
                // "-" can't be passed, since it is read as the next key.
                if (i + 1 >= arguments.Length || arguments[i + 1].StartsWith("-"))
                {
                    value = "1";
                }
                else
                {
                    // The pre-increment uses up the value token, so the loop's own i++ then moves
                    // to the next key.
                    value = arguments[++i].ToLower();
                }

                value = HealthCheckUtil.FormatParamaterValue(value);
                // Only the first character is removed, so "--Name" becomes "-name" and then fails
                // the name check.
                parameters.Add(new KeyValuePair<string, string>(key.ToLower().Remove(0, 1), value));
            }

            return parameters;
        }

        /// <summary>
        /// Returns an empty string when every key is known, otherwise the message for the first
        /// unknown key. The help key is not in the allowed list, so help given together with other
        /// parameters fails here.
        /// </summary>
        public static string VaidateParameterNames(List<KeyValuePair<string, string>> parameters)
        {
            string errorMessage = string.Empty;

            try
            {
                var allowedParams = new List<string>
                {
                    HealthCheckConstants.HealthCheckCliParameter_MachineFQDN.ToLower(),
                    HealthCheckConstants.HealthCheckCliParameter_MachineType.ToLower(),
                    HealthCheckConstants.HealthCheckCliParameter_ReportName.ToLower(),
                    HealthCheckConstants.HealthCheckCliParameter_ScriptVersion.ToLower(),
                    HealthCheckConstants.HealthCheckCliParameter_SkipAdminCheck.ToLower(),
                    HealthCheckConstants.HealthCheckCliParameter_DisableCeip.ToLower(),
                    HealthCheckConstants.HealthCheckCliParameter_UpdateScripts.ToLower()
                };

                foreach (KeyValuePair<string, string> kv in parameters)
                {
                    if (!allowedParams.Contains(kv.Key.ToLower()))
                    {
                        errorMessage = string.Format(Properties.Resources.HealthCheckCLI_ParameterNameError, kv.Key);
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception while checking is turned into a message string, so callers only
                // ever test for an empty string.
                return string.Format(Properties.Resources.HealthCheckCLI_ParameterNameException, exception.Message);
            }

            return errorMessage;
        }

        /*
        Check the parameter value whether unsupported
        */
        public static string CheckParameterValue(KeyValuePair<string, string> parameter)
        {
            // Every validator gets the same pair whatever its key. The first non-empty message is
            // returned and the rest are skipped, so this order decides which error the user sees.
            string errorMessage = string.Empty;
            errorMessage = HealthCheckUtil.ValidateMachineFQDN(parameter);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return errorMessage;
            }
            errorMessage = HealthCheckUtil.ValidateMachineType(parameter);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return errorMessage;
            }
            errorMessage = HealthCheckUtil.ValidateReportName(parameter);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return errorMessage;
            }
            errorMessage = HealthCheckUtil.ValidateScriptVersion(parameter);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return errorMessage;
            }
            errorMessage = HealthCheckUtil.ValidateDisableCEIPValue(parameter);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return errorMessage;
            }

            errorMessage = HealthCheckUtil.ValidateUpdateScriptsValue(parameter);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return errorMessage;
            }
            errorMessage = HealthCheckUtil.ValidateSkipAdminCheckValue(parameter);
            return errorMessage;
        }

        /// <summary>
        /// Stops at the first pair that fails, so only one value error is reported even when
        /// several values are wrong.
        /// </summary>
        public static string VaidateParameterValues(List<KeyValuePair<string, string>> parameters)
        {
            string errorMessage = string.Empty;

            try
            {
                foreach (KeyValuePair<string, string> kv in parameters)
                {
                    errorMessage = CheckParameterValue(kv);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {            
                        break;
                    }
                }
            }
            catch (Exception exception)
            {
                return string.Format(Properties.Resources.HealthCheckCLI_ParameterValueException, exception.Message);
            }

            return errorMessage;
        }

        /// <summary>
        /// Matches keys without regard to case and returns the first match. A missing key and a key
        /// with an empty value both give string.Empty.
        /// </summary>
        public static string GetParameterValue(List<KeyValuePair<string, string>> parameters, string name)
        {
            foreach (KeyValuePair<string,string> parameter in parameters)
            {
                if(parameter.Key.ToLower().Equals(name.ToLower()))
                {
                    return parameter.Value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Changes the caller's list in place and returns an error message or string.Empty. If
        /// MachineFQDN is missing, it returns before any default is added, so the list stays as it
        /// was.
        /// </summary>
        public static string FillOptionalParameters(List<KeyValuePair<string, string>> parameters)
        {
            // This snapshot is taken before anything is added, so the later checks see only the
            // keys the user gave.
            var paramList = parameters.Select(p => p.Key.ToLower()).ToList();
            if (!paramList.Contains(HealthCheckConstants.HealthCheckCliParameter_MachineFQDN.ToLower()))
            {
                return string.Format(Properties.Resources.HealthCheckCLI_ParameterMissingMachineFQDN, HealthCheckConstants.HealthCheckCliParameter_MachineFQDN);
            }
            if (!paramList.Contains(HealthCheckConstants.HealthCheckCliParameter_ScriptVersion.ToLower()))
            {
                // The newest script version is looked up only when the user gave none; added keys
                // are lowercase to match the parser's keys.
                parameters.Add(new KeyValuePair<string, string>(HealthCheckConstants.HealthCheckCliParameter_ScriptVersion.ToLower(),
                    HealthCheckUtil.GetNewestHealthCheckVersion()));
            }
            if(!paramList.Contains(HealthCheckConstants.HealthCheckCliParameter_MachineType.ToLower()))
            {
                parameters.Add(new KeyValuePair<string, string>(HealthCheckConstants.HealthCheckCliParameter_MachineType.ToLower(),
                    HealthCheckConstants.HealthCheckCliParameter_DefaultMachineType));
            }
            if(!paramList.Contains(HealthCheckConstants.HealthCheckCliParameter_ReportName.ToLower()))
            {
                parameters.Add(new KeyValuePair<string, string>(HealthCheckConstants.HealthCheckCliParameter_ReportName.ToLower(),
                    HealthCheckConstants.HealthCheckCliParameter_DefaultReportName));
            }

            if (!paramList.Contains(HealthCheckConstants.HealthCheckCliParameter_SkipAdminCheck.ToLower()))
            {
                parameters.Add(new KeyValuePair<string, string>(HealthCheckConstants.HealthCheckCliParameter_SkipAdminCheck.ToLower(),
                    HealthCheckConstants.HealthCheckCliParameter_DefaultSkipAdminCheck));
            }

            return string.Empty;
        }

        public static string ExecuteCommandLine(List<KeyValuePair<string, string>> parameters)
        {
            // The "Global\" prefix makes the mutex visible to every session on the machine, so
            // separate CLI processes take turns running. WaitOne blocks until this thread holds
            // it.
            Mutex mutex = new Mutex(true, "Global\\CloudHealthCheckPlugin");
            try
            {
                Logging.Debug("Running on mutex=CloudHealthCheckPlugin");
                mutex.WaitOne();
                //// validate params
                string errorMessage = VaidateParameterNames(parameters);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return errorMessage;
                }

                errorMessage = VaidateParameterValues(parameters);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return errorMessage;
                }

                // Runs after both checks pass and before defaults are added, so only parameters
                // the user actually gave are reported.
                UsageCollectionParameters(parameters);

                //// fill optional params
                errorMessage = FillOptionalParameters(parameters);
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    return errorMessage;
                }

                LogConsole(Properties.Resources.HealthCheckCLI_MessageHealthCheckStart);
                Logging.Info("Start to execute health check scripts.");
                return Handler.Execute(parameters);
               
            }
            catch (Exception exception)
            {
                // Exceptions from any step, the handler included, come back as a formatted result
                // string instead of being thrown.
                return string.Format(Properties.Resources.HealthCheckCLI_ResultError, exception.Message);
            }
            finally
            {
                // Runs on every path, including the early returns for errors, so the mutex is
                // given up before the method returns.
                mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// The version comes from ProductVersion in the executing assembly's file. Any failure is
        /// logged and ignored, so the CLI keeps running without usage collection.
        /// </summary>
        public static void InitCeipCollector(string appName)
        {
            try
            {
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                Logging.Debug($"AppName: {appName}, App Version: {fileVersionInfo.ProductVersion}");
                UsageCollection.UsageCollectionContext.InitCeipCollector(appName, fileVersionInfo.ProductVersion);
                return;
            }
            catch (Exception ex)
            {
                Logging.Error($"Init CEIP collector exception:{ex.Message}");
                return;
            }
        }
 
        /// <summary>
        /// For MachineFQDN, the value is split on commas and each piece is trimmed, empty pieces
        /// are skipped, and each host name is reported only as its SHA-256 hash. For example,
        /// "a.local, ,b.local" gives two events, one for the hash of "a.local" and one for the hash
        /// of "b.local". ReportName is reported with a null value, DisableCeip and Help are not
        /// reported, and every other key is reported with its raw value.
        /// </summary>
        public static void UsageCollectionParameters(List<KeyValuePair<string, string>> parameters)
        {
            foreach (KeyValuePair<string, string> kv in parameters)
            {
                if (kv.Key.ToLower() == HealthCheckConstants.HealthCheckCliParameter_MachineFQDN.ToLower())
                {
                    var FQDNs = kv.Value.Split(',').Select(str => str.Trim()).ToArray();
                    foreach (var item in FQDNs)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            UsageCollection.UsageCollectionContext.OnParameterUsed(kv.Key, CommonUtil.Sha256Hash(item));
                            Logging.Debug($"Sha256 FQDN: {CommonUtil.Sha256Hash(item)}");
                        }                        
                    }
                }
                else if(kv.Key.ToLower() == HealthCheckConstants.HealthCheckCliParameter_ReportName.ToLower())
                {
                    UsageCollection.UsageCollectionContext.OnParameterUsed(kv.Key, null);
                }
                else if (kv.Key.ToLower() == HealthCheckConstants.HealthCheckCliParameter_DisableCeip.ToLower())
                {
                    // no need to log DisableCeip event
                }
                else if (kv.Key.ToLower() == HealthCheckConstants.HealthCheckCliParameter_Help.ToLower())
                {
                    // no need to log Help event
                }
                else
                {
                    UsageCollection.UsageCollectionContext.OnParameterUsed(kv.Key, kv.Value);
                }
            }
        }

        /// <summary>
        /// The collector is started only when CEIP is not turned off, but the source name ("CHC" or
        /// "Scout", depending on ServeCloudHealthCheck) is set in both cases.
        /// </summary>
        public static void InitCeipCollector(List<KeyValuePair<string, string>> parameters)
        {
            if (!IsDisableCeip(parameters))
            {
                InitCeipCollector("HealthCheckCLI");
            }

            UsageCollection.UsageCollectionContext.OnSourceName(AppConfig.ServeCloudHealthCheck ? "CHC" : "Scout");
        }

        public static bool FetchUpdateScriptsCommand(List<KeyValuePair<string, string>> parameters)
        {
            // The key is compared exactly, which relies on the parser's lowercase keys. If nothing
            // matches, Find returns a default pair whose Key is null.
            KeyValuePair<string, string> kvUpdateScripts = parameters.Find(p => p.Key == HealthCheckConstants.HealthCheckCliParameter_UpdateScripts.ToLower());
            // True only when the key is present and its value is "" or "1". Any other value counts
            // as not asking for a script update.
            return ((kvUpdateScripts.Key !=null) && (kvUpdateScripts.Value == "" || kvUpdateScripts.Value == "1"));
        }
        public static bool IsDisableCeip(List<KeyValuePair<string, string>> parameters)
        {
            // The same default-pair rule applies: a null Key means the flag was not given.
            KeyValuePair<string, string> kvDisableCeip = parameters.Find(p => p.Key == HealthCheckConstants.HealthCheckCliParameter_DisableCeip.ToLower());
            // Only the value "1" turns CEIP off; any other value leaves it on.
            if (kvDisableCeip.Key != null && kvDisableCeip.Value == "1")
            {
                Logging.Debug("Disable CEIP");
                return true;
            }

            Logging.Debug("Enable CEIP");
            return false;
        }

        public static bool IsDisableCeipCommand(List<KeyValuePair<string, string>> parameters)
        {        
            // True only when the disable-CEIP flag is the sole parameter. With any other parameter
            // alongside it, it is handled as part of a normal run.
            if (parameters.Count == 1)
            {
                return parameters[0].Key == HealthCheckConstants.HealthCheckCliParameter_DisableCeip.ToLower();
            }
            else
            {
                return false;
            }
        }

        public static void SetHealthCheckCliCeipToggle(List<KeyValuePair<string, string>> parameters)
        {
            // Reads only the first pair, so the list must not be empty, which IsDisableCeipCommand
            // makes sure of. The value is inverted: "1" (turn off) stores "false", and anything
            // else stores "true".
            var enable = parameters[0].Value == "1" ? "false" : "true";
            Logging.Debug($"Set value to {enable} for EnableScoutTelemetry in appconfig");
            AppConfig.setValue(AppConfig.fullyGAToggleKey, enable);
        }            

        /// <summary>
        /// Starts the CLI executable again with the disable-CEIP switch and the given value, with
        /// no window and redirected streams. The task is started but not awaited, so this method
        /// returns before the child process ends. The try block covers only creating and starting
        /// the task, while Process.Start itself runs later on the task.
        /// </summary>
        public static void DisableCeip(string isDisableCeip)
        {
            Logging.Debug("Execute HealthCheckCli to disable CEIP");
            try
            {
                Task task = new Task(() =>
                {
                    Process cliProcess = Process.Start(new ProcessStartInfo(HealthCheckConstants.HealthCheckCliPath, $"-{HealthCheckConstants.HealthCheckCliParameter_DisableCeip} {isDisableCeip}")
                    {
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        RedirectStandardInput = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    });

                    cliProcess.WaitForExit();
                });

                task.Start();
            }
            catch(Exception ex)
            {
                Logging.Error($"Fail to execute commandline, error: {ex.Message}");
                return;
            }
        }

        /// <summary>
        /// The start and end messages surround the update of the "checks" scripts. Nothing here
        /// catches exceptions, so a failing update skips the end message and the exception reaches
        /// the caller.
        /// </summary>
        public static void UpdateScripts()
        {
            LogConsole(Properties.Resources.HealthCheckCLI_MessageUpdateScriptsStart);
            HealthCheckUtil.Cmdlet_AutoUpdateDiagnose_Update("checks");
            LogConsole(Properties.Resources.HealthCheckCLI_MessageUpdateScriptsEnd);
        }

        public static bool IsHelpCommand(List<KeyValuePair<string, string>> parameters)
        {
            // An empty list means no arguments, or arguments the parser rejected. Either that or
            // the help flag on its own asks for help.
            if (parameters.Count == 0 ||
                (parameters.Count == 1 && parameters[0].Key == HealthCheckConstants.HealthCheckCliParameter_Help.ToLower()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// StoreFront is always listed as a machine type. DDC and LS, with spaces removed from LS,
        /// are listed only when ServeCloudHealthCheck is false.
        /// </summary>
        public static void Help()
        {
            LogConsole($"{Properties.Resources.HealthCheckCLI_HelpUsage}\r\n" +
                $"{HealthCheckConstants.HealthCheckCliExeName} -MachineFQDN <FQDN> " +
                $"[-MachineType <TYPE>] " +
                $"[-ReportName <NAME>] " +
                $"[-SkipAdminCheck] [-UpdateScripts] [-DisableCeip]\r\n" +
                $"    MachineFQDN - {Properties.Resources.HealthCheckCLI_HelpParamMachineFQDN}\r\n" +
                $"    MachineType - {string.Format(Properties.Resources.HealthCheckCLI_HelpParamMachineType, HealthCheckConstants.HealthCheckCliParameter_DefaultMachineType, HealthCheckConstants.HealthCheckCliParameter_MachineTypeStoreFront +(AppConfig.ServeCloudHealthCheck ? "" : $"/{HealthCheckConstants.HealthCheckCliParameter_MachineTypeDDC}/{HealthCheckConstants.HealthCheckCliParameter_MachineTypeLS.Replace(" ", "")}" ))}\r\n" +
                $"    ReportName - {Properties.Resources.HealthCheckCLI_HelpParamReportName}\r\n" +
                $"    SkipAdminCheck - {Properties.Resources.HealthCheckCLI_HelpParamSkipAdminCheck}\r\n" +
                $"    UpdateScripts - {Properties.Resources.HealthCheckCLI_HelpParamUpdateScripts}\r\n" +
                $"    DisableCeip - {Properties.Resources.HealthCheckCLI_HelpParamDisableCeip}\r\n\r\n" +
                $"{Properties.Resources.HealthCheckCLI_HelpExamples}\r\n" +
                $"{HealthCheckConstants.HealthCheckCliExeName} -MachineFQDN machine.domain.local\r\n" +
                $"{HealthCheckConstants.HealthCheckCliExeName} -MachineFQDN machine.domain.local -ReportName checkreport\r\n" +
                $"{HealthCheckConstants.HealthCheckCliExeName} -MachineFQDN machine.domain.local -MachineType storefront\r\n" +
                $"{HealthCheckConstants.HealthCheckCliExeName} -MachineFQDN machine.domain.local -SkipAdminCheck\r\n" +
                $"{HealthCheckConstants.HealthCheckCliExeName} -MachineFQDN machine.domain.local -UpdateScripts\r\n\r\n" +
                $"{Properties.Resources.HealthCheckCLI_HelpExitCodes}\r\n" +
                $"{(int)ExitCodes.Normal} - {Properties.Resources.HealthCheckCLI_HelpExitCodeNormal}\r\n" +
                $"{(int)ExitCodes.LogicError} - {Properties.Resources.HealthCheckCLI_HelpExitCodeFailure}\r\n" +
                $"{(int)ExitCodes.ProgramError} - {Properties.Resources.HealthCheckCLI_HelpExitCodeError}\r\n");
        }

        /// <summary>
        /// Errors are logged and not passed on, so a failed extraction does not stop the CLI.
        /// </summary>
        public static void ExtractBuiltInScripts()
        {
            try
            {
                HealthCheckUtil.ExtractHealthCheckBundles();
            }
            catch (Exception ex)
            {
                Logging.Error($"Exception happened while extracting built-in scripts: {ex.Message}");
            }
        }

        /// <summary>
        /// The message is printed and usage collection is closed before Environment.Exit ends the
        /// process. Nothing after a call to this method runs.
        /// </summary>
        public static void Exit(ExitCodes exitCode, string message)
        {
            LogConsole(message);
            Logging.Info($"Exit code is {(int)exitCode}");
            UsageCollection.UsageCollectionContext.OnClose();
            Environment.Exit((int)exitCode);
        }
    }
}
