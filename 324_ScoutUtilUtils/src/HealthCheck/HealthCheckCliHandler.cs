/*
 * Runs the health-check script on one or more machines named in command-line parameters, and
 * reports each result to the console and the log. Execute reads the parameters.
 * initCheckStatusAndFilterMachines then splits the comma-separated FQDN list, drops repeats and
 * seeds each machine in the shared HealthCheckUtil.CheckStatusCodeDict with the script-error code.
 * Machines then run in parallel through execute, which clears old reports, runs the script and
 * renames its output. The script's progress handler overwrites the seeded status, and exceptions
 * for each machine are gathered into one returned string.
 */
using static ScoutUtil.Utils.CliUtil;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ScoutUtil.Utils.Common;

namespace ScoutUtil.Utils.HealthCheck
{
    public class HealthCheckCliHandler : CliHandler
    {
        /// <summary>
        /// Returns an empty string when no machine throws; otherwise it returns the formatted
        /// exception messages, one for each failed machine, joined together.
        /// </summary>
        public override string Execute(List<KeyValuePair<string, string>> parameters)
        {
            string machineFQDNs = GetParameterValue(parameters, HealthCheckConstants.HealthCheckCliParameter_MachineFQDN);
            string machineType = GetParameterValue(parameters, HealthCheckConstants.HealthCheckCliParameter_MachineType);
            string scriptVersion = GetParameterValue(parameters, HealthCheckConstants.HealthCheckCliParameter_ScriptVersion);
            string reportName = GetParameterValue(parameters, HealthCheckConstants.HealthCheckCliParameter_ReportName);
            string skipAdminCheck = GetParameterValue(parameters, HealthCheckConstants.HealthCheckCliParameter_SkipAdminCheck);

            string error = string.Empty;
            // Guards the appends to error, because the loop body runs on several threads at once.
            object errorLock = new object();

            var machines = initCheckStatusAndFilterMachines(machineFQDNs);

            // At most MAX_CONCURRENT_MACHINE_COUNT (5) machines run at a time; with 12 machines, 5
            // start and each of the rest starts when a slot frees up.
            Parallel.ForEach(machines, new ParallelOptions { MaxDegreeOfParallelism = HealthCheckConstants.MAX_CONCURRENT_MACHINE_COUNT }, (machineFQDN) =>
            {
                try
                {
                    execute(machineType, scriptVersion, machineFQDN, reportName, skipAdminCheck);
                    Logging.Info(string.Format("[{0}]End to execute CLI handler.", machineFQDN));

                    // The key is lowercased to match how SetStatusCode stores it. If the script
                    // never reported a final status, this is still the -1 seeded before the loop.
                    int statusCode = HealthCheckUtil.CheckStatusCodeDict[machineFQDN.ToLower()];
                    string statusText = HealthCheckUtil.GetStatusText(statusCode);
                    LogConsole(string.Format("[{1}]" + Properties.Resources.HealthCheckCLI_MessageScriptStatus, statusText, machineFQDN));
                    Logging.Info(string.Format("[{0}]Script status: {1}", machineFQDN, statusText));
                    // A code of 0 or above means the check ran, so a report path is shown. -1
                    // points to the log. Other negatives, such as -2 or -3, only get the status
                    // text.
                    if (statusCode >= 0)
                    {
                        // For example, FQDN a.x.com and report name HealthCheckReport give <data
                        // path>a.x.com\HealthCheckReport.html; HealthCheckDataPath already ends in
                        // a backslash.
                        var htmlreportpath = string.Format("{0}{1}\\{2}.html", HealthCheckConstants.HealthCheckDataPath, machineFQDN, reportName);
                        Logging.Info(string.Format("[{0}]Report path: {1}", machineFQDN, htmlreportpath));
                        LogConsole(string.Format("[{1}]" + Properties.Resources.HealthCheckCLI_MessageScriptViewReport, htmlreportpath, machineFQDN));
                    }
                    else if (statusCode.Equals(HealthCheckConstants.HealthCheckScriptResultCode_ScriptError))
                    {
                        Logging.Info(string.Format("[{0}]Script execution log: {0}{1}\\log.txt", machineFQDN, HealthCheckConstants.HealthCheckDataPath));
                        LogConsole(string.Format("[{1}]" + Properties.Resources.HealthCheckCLI_MessageScriptViewLog, Logging.LogFilePath, machineFQDN));
                    }
                }
                catch (Exception e)
                {
                    lock (errorLock)
                    {
                        error += string.Format(Properties.Resources.HealthCheckCLI_MessageScriptException, scriptVersion, machineType, machineFQDN, e.Message);
                    }
                    Logging.Error(string.Format("Exception happened when performing health check script {0} on {1} {2} with message: {3}", scriptVersion, machineType, machineFQDN, e.Message));
                }
            });

            return error;
        }

        /// <summary>
        /// Splits on commas, trims and drops empty entries, so "a.x.com, ,b.x.com" yields two
        /// machines. SetStatusCode returns true for a key already present, so "A.x.com,a.x.com"
        /// runs one machine. If splitting throws, as it does on a null list, the error is logged
        /// and the machines collected so far are returned.
        /// </summary>
        List<string> initCheckStatusAndFilterMachines(string fqdn)
        {
            List<string> machines = new List<string>();
            try
            {
                var fqdns = fqdn.Split(HealthCheckConstants.HealthCheckCliParameter_MachineFQDNSplitter.ToCharArray()).Select(n => n.Trim()).Where(n => !string.IsNullOrEmpty(n));
                foreach (var item in fqdns)
                {
                    if (HealthCheckUtil.SetStatusCode(item, HealthCheckConstants.HealthCheckScriptResultCode_ScriptError))
                    {
                        Logging.Debug("Skipped repeat machine FQDN " + item);
                        continue;
                    }

                    machines.Add(item);
                }
            }

            catch (Exception ex)
            {
                Logging.Error(string.Format("Exception happened when splitting {0}: {1}", fqdn, ex.Message));
            }

            return machines;
        }

        /// <summary>
        /// Old report files are deleted first, so stale output can't be shown or moved; the -issues
        /// files are renamed only after the script has written them. reportName goes into the
        /// script's timestamp argument. The return value is always empty.
        /// </summary>
        public virtual string execute(string type, string scriptVersion, string fqdn, string reportName, string skipAdminCheck = "0")
        {
            HealthCheckUtil.ClearHealthCheckReport(fqdn, reportName);
            HealthCheckUtil.CommandLineHealthCheck(type, scriptVersion, fqdn, reportName, skipAdminCheck);
            HealthCheckUtil.RenameHealthCheckReportForCLI(fqdn, reportName);

            return string.Empty;
        }

    }
}
