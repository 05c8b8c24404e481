// Stands in for the undelivered shared logging assembly: the common Logger writes each event to
// System.Diagnostics.Trace, in place of the shared service event log.
namespace Obrotro.DeliveryServices.Logging.Common
{
    using System;
    using System.Diagnostics;

    public static partial class Logger
    {
        public static void LogMessage(short eventId, short categoryId, MessageType severity, Exception exception, string message)
        {
            var text = string.Format("[{0}:{1}] {2}", categoryId, eventId, message);
            if (exception != null)
            {
                text += Environment.NewLine + exception;
            }

            switch (severity)
            {
                case MessageType.Error:
                    Trace.TraceError(text);
                    break;
                case MessageType.Warning:
                    Trace.TraceWarning(text);
                    break;
                default:
                    Trace.TraceInformation(text);
                    break;
            }
        }
    }
}
