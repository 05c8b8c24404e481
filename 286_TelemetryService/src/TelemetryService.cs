using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;

namespace TelemetryService
{
    /// <summary>
    /// Service for streaming log to bulk upload
    /// </summary>
    public partial class TelemetryService : ServiceBase
    {
        public TelemetryService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts the service
        /// </summary>
        /// <param name="delayStopMilliSeconds"> 0 will make the thread sleep forever. Negative values wait for the user to hit enter before stopping.</param>
        public void InteractiveStart(Int32 delayStopMilliSeconds = 0)
        {
            // Runs the same start and stop paths as the service, outside the service control
            // manager.
            OnStart(null);

            // A negative delay waits for a line on standard input. Otherwise the service stops
            // after the given milliseconds.
            if (delayStopMilliSeconds < 0)
            {
                //run forever
                Console.ReadLine();
            }
            else
            {
                Thread.Sleep(delayStopMilliSeconds);
            }

            OnStop();
        }

        protected override void OnStart(string[] args)
        {
            // The handler is added on every OnStart call. After logging, it ends the process with
            // code 0.
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionHandler;
            
            // Returns at once, so "Service Started" is logged before plugins are loaded.
            TelemetryTaskManager.StartTasks();

            ServiceTracing.WriteEventLog("Service Started", EventLogEntryType.Information, ServiceTracing.MessageIds.ServiceStarted);
        }

        protected override void OnStop()
        {
            // Blocks for up to 15000 ms, or ends the process.
            TelemetryTaskManager.StopTasks();

            ServiceTracing.WriteEventLog("Service Stopped", EventLogEntryType.Information, ServiceTracing.MessageIds.ServiceStopped);
        }

        static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            // Logs no exception details. The handler added in Main logs the exception text.
            ServiceTracing.WriteEventLog("Unhandled Exception catched", EventLogEntryType.Error, ServiceTracing.MessageIds.UnhandledException);
            
            //avoid result code 2148734720, see CTX143081
            System.Environment.Exit(0);
        }
    }
}
