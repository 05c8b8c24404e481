/*
 * Process entry point: it lowers the process priority, sends any unhandled exception to the event
 * log and trace, then picks one of three modes from the arguments. An argument beginning with
 * -interactive runs the service in the console. -pipc only adjusts a folder's access rules and
 * exits. Anything else hands the service to the service control manager.
 */
using System;
using System.ServiceProcess;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace TelemetryService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the service.
        /// </summary>
        static void Main(string[] args)
        {
            Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.BelowNormal;
            AppDomain.CurrentDomain.UnhandledException +=
                delegate(object sender, UnhandledExceptionEventArgs eventArgs)
                {
                    ServiceTracing.WriteEventLog(string.Format("Exception: {0}", eventArgs.ExceptionObject.ToString()),
                        EventLogEntryType.Error, ServiceTracing.MessageIds.UnhandledException);
                    Trace.WriteLine("Exception: {0}", eventArgs.ExceptionObject.ToString());
                };

            const string argInteractive = "-interactive";

            // The flag is matched as a prefix, so -interactive5000 counts; -pipc below must match
            // a whole argument, ignoring case.
            if (args.Any(s => s.IndexOf(argInteractive, StringComparison.CurrentCultureIgnoreCase) == 0))
            {
                var tsi = new TelemetryService();
                var delay = -1; // -1 run forever
                // The delay comes from the first argument longer than the flag, e.g.
                // -interactive5000 gives 5000 ms, and -1 makes InteractiveStart wait for console
                // input. A non-numeric suffix makes TryParse set delay to 0.
                foreach (var arg in args)
                {
                    if (arg.Length > argInteractive.Length)
                    {
                        int.TryParse(arg.Substring(argInteractive.Length), out delay);
                        break;
                    }
                }
                tsi.InteractiveStart(delay);
                return;
            }
            else if (args.Any(s => StringComparer.OrdinalIgnoreCase.Compare(s, "-pipc") == 0))
            {
                ConfigureRegistryAcls();
                return;                
            }

            RunService();
        }

        private static void ConfigureRegistryAcls()
        {
            try
            {
                string reportsFolder = Environment.ExpandEnvironmentVariables(@"%programdata%\Obrotro\CDF\Reports");
                // Adds a read-and-execute allow rule for the service's virtual account on the
                // reports folder under the program data path. Any failure, such as a missing
                // folder, is swallowed, so the command exits quietly.
                DirectorySecurity ds = Directory.GetAccessControl(reportsFolder);
                ds.AddAccessRule(new FileSystemAccessRule(@"NT SERVICE\ObrotroTelemetryService", FileSystemRights.ReadAndExecute, AccessControlType.Allow));
                Directory.SetAccessControl(reportsFolder, ds);
            }
            catch (Exception)
            {
            }
        }

        private static void RunService()
        {
            ServiceBase.Run(new ServiceBase[]
		    {
				new TelemetryService()
		    });
        }
    }
}
