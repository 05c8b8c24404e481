/*
 * Sends every ILogger call to System.Diagnostics.Trace and ignores event ids. Errors and
 * exceptions go through TraceError, warnings through TraceWarning, and both information methods
 * through WriteLine.
 */
using System;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.Admin.Utils.Logging
{
    public class TraceLogger : ILogger
    {
        public void LogException(Exception ex, string message, int eventId)
        {
            // The exception text follows the message with no separator, unlike EventLogLogger,
            // which puts it on a new line.
            Trace.TraceError(message + ex);
        }

        public void Error(string message, int eventId)
        {
            Trace.TraceError(message);
        }

        public void Warning(string message, int eventId)
        {
            Trace.TraceWarning(message);
        }

        public void Info(string message, int eventId)
        {
            Trace.WriteLine(message);
        }

        public void TraceError(string message)
        {
            Trace.TraceError(message);
        }

        public void TraceInfo(string message)
        {
            Trace.WriteLine(message);
        }

        public void TraceException(Exception exception, string message)
        {
            Trace.TraceError(message + exception);
        }

        public void TraceWarning(string message)
        {
            Trace.TraceWarning(message);
        }
    }
}
