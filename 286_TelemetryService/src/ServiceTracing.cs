/*
 * Writes entries to the Windows event log under one fixed source, registering that source in a
 * custom log when it is missing. The MessageIds values are passed as the numeric event IDs of the
 * entries, which lets the log be filtered by kind of event.
 */
using System;
using System.Diagnostics;

namespace TelemetryService
{
    public class ServiceTracing
    {
        #region Event ID definition
        public enum MessageIds : int
        {
            ServiceStarted = 0X0001,
            ServiceStopped = 0X0002,
            UploadTrigger = 0X0003,
            UnhandledException = 0X0004,
            TaskCanceledException = 0X0005,
            Exception = 0X0006,
            CompositionException = 0X0007
        }
        #endregion

        /// <summary>
        /// Used as the log name when the source is registered.
        /// </summary>
        static string diagnosticTraceSource = "telemetryServiceEventLog";
        //I need to use a different name to the officially supported Telemetry.Resources.Strings.ObrotroTelemetryService
        //as I don't want to update the instaler.
        static string obrotroTelemetryService = "Obrotro Telemetry Service";

        #region EventLog
        public static void WriteEventLog(string message, EventLogEntryType eventType, ServiceTracing.MessageIds eventId)
        {
            EventLog eventLog = new EventLog();
            // Create source if it does not exist yet
            try
            {
                // If the source is missing but the log exists, only the log name is set, and
                // WriteEntry then registers the source in that log; otherwise CreateEventSource
                // registers it.
                if (!EventLog.SourceExists(obrotroTelemetryService))
                {
                    if (EventLog.Exists(diagnosticTraceSource))
                        eventLog.Log = diagnosticTraceSource;
                    else
                        EventLog.CreateEventSource(obrotroTelemetryService, diagnosticTraceSource);
                }
                eventLog.Source = obrotroTelemetryService;
                eventLog.WriteEntry(message, eventType, (int)eventId);
            }
            catch (Exception ex)
            {
                // A failure is reported as a second entry that holds the exception text and no
                // event ID.
                eventLog.WriteEntry(ex.Message, EventLogEntryType.Error);
            }
        }
        #endregion
    }
}
