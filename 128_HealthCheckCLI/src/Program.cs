/*
 * Entry point of a health-check command line: it logs the arguments, sends CliUtil messages to the
 * console, extracts built-in scripts and parses named parameters. Help and the CEIP toggle are
 * handled and return before the usage collector is initialised. Otherwise an optional script
 * update runs, then the command line is executed and timed. The error string and
 * HealthCheckUtil.CheckStatusCode decide the exit code, and the elapsed time is reported to usage
 * collection.
 */
using System;

using ScoutUtil.Properties;
using ScoutUtil.Utils.Common;
using ScoutUtil.Utils.HealthCheck;
using ScoutUtil.Utils.UsageCollection;
using ScoutUtil.Utils;
using System.Linq;

namespace HealthCheckCLI
{
    internal static class Program
    {
        static void Main(string[] args)
        {
            try
            {
                Logging.Info("Entered Health Check CLI.");
                Logging.Info("Parameters: " + string.Join(" ", args));

                // Assigned before the other CliUtil calls so that messages they emit are printed.
                CliUtil.LogAction = message => Console.WriteLine(message);

                CliUtil.ExtractBuiltInScripts();

                var inputs = CliUtil.ParseParametersByName(args, 0);

                if (CliUtil.IsHelpCommand(inputs))
                {
                    Logging.Info("Showing help message.");
                    CliUtil.Help();
                    return;
                }

                if (CliUtil.IsDisableCeipCommand(inputs))
                {
                    Logging.Info("Set HealthCheckCLI CEIP Toggle.");
                    CliUtil.SetHealthCheckCliCeipToggle(inputs);
                    return;
                }

                CliUtil.InitCeipCollector(inputs);

                // The update runs before startTime is taken, so its duration is left out of the
                // reported time, and the run carries on afterwards.
                if (CliUtil.FetchUpdateScriptsCommand(inputs))
                {
                    Logging.Info("Updating health check scripts.");
                    CliUtil.UpdateScripts();
                    Logging.Info("Update completed.");
                }

                var startTime = DateTime.Now;

                // With no parsed parameters the program returns without calling Exit or reporting
                // usage.
                if (inputs.Count == 0)
                {
                    // No commands, directly return;
                    return;
                }

                var executionResult = CliUtil.ExecuteCommandLine(inputs);
                var costTime = DateTime.Now - startTime;

                UsageCollectionContext.OnHealthCheckCliExecutionTime(HealthCheckUtil.CheckStatusCode.ToString(), costTime.TotalSeconds);

                // Precedence: a non-empty error string or status -1 gives ProgramError; otherwise
                // status 0 gives Normal, and any other status, such as 2, gives LogicError.
                if (!string.IsNullOrEmpty(executionResult) || HealthCheckUtil.CheckStatusCode.Equals(-1))
                {
                    Logging.Info("Execute command line with error :" + executionResult);
                    CliUtil.Exit(CliUtil.ExitCodes.ProgramError, executionResult);
                }
                else if (HealthCheckUtil.CheckStatusCode.Equals(0))
                {
                    CliUtil.Exit(CliUtil.ExitCodes.Normal, Resources.HealthCheckCLI_ResultNormal);
                }
                else
                {
                    CliUtil.Exit(CliUtil.ExitCodes.LogicError, Resources.HealthCheckCLI_ResultFailure);
                }
            }
            catch (Exception ex)
            {
                Logging.Error("Exception happened while executing Health Check CLI: " + ex.Message);
                // Reports zero seconds because no elapsed time is available here, along with
                // whatever status code was set before the exception.
                UsageCollectionContext.OnHealthCheckCliExecutionTime(HealthCheckUtil.CheckStatusCode.ToString(), 0);
                CliUtil.Exit(CliUtil.ExitCodes.ProgramError, string.Format(Resources.HealthCheckCLI_MessageHealthCheckException, ex.Message));
            }
        }
    }
}
