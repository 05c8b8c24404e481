// Stands in for the undelivered shared logging assembly: the default event log that a logger
// falls back on when none of its consumers could write, written, like Logger.LogMessage, to
// System.Diagnostics.Trace.
namespace Obrotro.DeliveryServices.Logging.Common
{
    using System;
    using System.Diagnostics;
    using Obrotro.DeliveryServices.Logging.Interfaces;

    public static partial class Logger
    {
        public static ILogger DefaultEventLog { get; } = new DefaultEventLogger();

        public static void DefaultLogMessage(string message, MessageType type)
        {
            DefaultEventLog.LogMessage(0, 0, type, null, message);
        }

        public static void FailedToWriteToLog(Exception exception)
        {
            Trace.TraceError("Failed to write to the log: {0}", exception);
        }

        private sealed class DefaultEventLogger : ILogger
        {
            public void LogMessage(ushort eventId, ushort categoryId, MessageType severity, Exception ex, string localisedMessage)
            {
                Logger.LogMessage((short)eventId, (short)categoryId, severity, ex, localisedMessage);
            }
        }
    }
}
