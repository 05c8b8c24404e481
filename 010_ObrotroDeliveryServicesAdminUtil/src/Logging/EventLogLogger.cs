/*
 * Writes error, warning and information entries with event ids to a dedicated Windows event log
 * under its own source, and sends trace-level messages to System.Diagnostics.Trace. The
 * constructor makes sure the log and source exist. Every event log write catches its own failure
 * and reports it to Trace instead of throwing. OpenEventViewer opens Event Viewer on the same
 * custom log.
 */
using System;
using System.Diagnostics;
using System.Management.Automation;
using System.Text;
namespace Obrotro.DeliveryServices.Admin.Utils.Logging
{
    public class EventLogLogger : ILogger
    {
        public EventLogLogger()
        {
            EnsureEventLogAndSourceExist();
        }

        /// <summary>
        /// OpenEventViewer repeats this log name in its arguments, so the two must change together.
        /// </summary>
        public const string EventLogName = "Obrotro Delivery Services";
        public const string EventSourceName = "Obrotro Delivery Services Admin";

        public void LogException(Exception ex, string message, int eventId)
        {
            try
            {
                var expceptiontext = new StringBuilder();
                expceptiontext.AppendLine(message);
                // When the inner exception is a PowerShell RuntimeException, the outer message and
                // the error record's exception message go right after the caller's message, ahead
                // of the full exception text.
                var re = (ex.InnerException as RuntimeException);
                if (re != null)
                {
                    expceptiontext.AppendLine(ex.Message);
                    expceptiontext.AppendLine(re.ErrorRecord.Exception.Message);
                }
                expceptiontext.AppendLine();
                expceptiontext.AppendLine(ex.ToString());

                // WriteEntry throws for an event id outside 0 to 65535 or an over-long message;
                // the catch below turns such failures into a trace line.
                EventLog.WriteEntry(EventSourceName, expceptiontext.ToString(), EventLogEntryType.Error, eventId);
            }
            catch(Exception e)
            {
                Trace.WriteLine("Failed to log Info message. Error: " + e);
            }
        }

        public void Error(string message, int eventId)
        {
            try
            {
                EventLog.WriteEntry(EventSourceName, message, EventLogEntryType.Error, eventId);
            }
            catch(Exception e)
            {
                Trace.WriteLine("Failed to log Info message. Error: " + e);
            }
        }

        public void Warning(string message, int eventId)
        {
            try
            {
                EventLog.WriteEntry(EventSourceName, message, EventLogEntryType.Warning, eventId);
            }
            catch(Exception e)
            {
                Trace.WriteLine("Failed to log Info message. Error: " + e);
            }
        }

        public void Info(string message, int eventId)
        {
            try
            {
                EventLog.WriteEntry(EventSourceName, message, EventLogEntryType.Information, eventId);
            }
            catch(Exception e)
            {
                Trace.WriteLine("Failed to log Info message. Error: " + e);
            }
        }

        private void EnsureEventLogAndSourceExist()
        {
            try
            {
                EventLog myLog = null;

                // Constructing an EventLog does not create the log; registering the source below
                // does. The object is kept only to set the overflow policy on a newly created log.
                if(!EventLog.Exists(EventLogName))
                    myLog = new EventLog(EventLogName, Environment.MachineName, EventSourceName);

                if(!EventLog.SourceExists(EventSourceName))
                    EventLog.CreateEventSource(new EventSourceCreationData(EventSourceName, EventLogName));

                if(myLog != null)
                {
                    // Applied only to a log that did not exist at start, so an existing log keeps
                    // its settings; once the log is full, entries older than seven days are
                    // overwritten.
                    myLog.ModifyOverflowPolicy(OverflowAction.OverwriteOlder, 7);
                }
            }
            catch(Exception e)
            {
                // Failures such as lacking rights to register a source are traced rather than
                // thrown, so construction still succeeds.
                Trace.WriteLine("Failed to create event log and source. Error: " + e);
            }
        }

        public static void OpenEventViewer()
        {
            var startInfo = new ProcessStartInfo
                            {
                                FileName = Environment.ExpandEnvironmentVariables(@"%SystemRoot%\System32\eventvwr.exe"),
                                Arguments = @"/c:""Obrotro Delivery Services"""
                            };
            Process.Start(startInfo);
        }

        public void TraceError(string message)
        {
            Trace.TraceError(message);
        }

        public void TraceInfo(string message)
        {
            Trace.TraceInformation(message);
        }

        public void TraceException(Exception exception, string message)
        {
            // Puts the exception's full text on a new line after the message and writes both as a
            // single trace error.
            string messageWithException = message + Environment.NewLine + exception;
            TraceError(messageWithException);
        }

        public void TraceWarning(string message)
        {
            Trace.TraceWarning(message);
        }
    }
}
