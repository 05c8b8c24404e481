/*
 * Writes a message to the Windows event log under one fixed source and log name, and registers
 * that source on first use if it does not exist yet. The MessageIds values are written as the
 * event IDs, so they tell check outcomes apart in the log.
 */
using System;
using System.Diagnostics;
namespace ScoutUtil.Utils.Common
{
    public class ServiceTracing
    {
        /// <summary>
        /// The numeric values are the event IDs that appear in the log, so changing them changes
        /// what log filters match.
        /// </summary>
        public enum MessageIds
        {
            CheckPassWithNoIssue    = 0,
            CheckPassWithIssue      = 1,
            CheckFailed             = 2,
            Exception               = 3
        }

        public static void WriteEventLog(string message, EventLogEntryType eventType, ServiceTracing.MessageIds eventId)
        {
            string logName = "Obrotro Cloud Health Check";
            string sSource = "Obrotro Cloud Health Check";
            EventLog eventLogger = new EventLog();

            // The event source is created when it is first used.
            // If the log already exists, the source is bound to it on the first write.

            try
            {
                // Checking SourceExists and creating a source both need administrative rights on
                // most systems, and any exception they throw goes to the catch block below.
                if (EventLog.SourceExists(sSource) == false)
                {
                    if (EventLog.Exists(logName) == true)
                    {
                        eventLogger.Log = logName;
                    }
                    else
                    {
                        // The source is registered against the named log, and that log is created
                        // when it does not exist yet.
                        EventLog.CreateEventSource(sSource, logName);
                    }

                }

                eventLogger.Source = sSource;
                eventLogger.WriteEntry(message, eventType, (int)eventId);
            }
            catch (Exception ex)
            {
                // The exception message is written as an Error entry with the default event ID of
                // 0.
                eventLogger.WriteEntry(ex.Message, EventLogEntryType.Error);
            }

            }
    }
}
