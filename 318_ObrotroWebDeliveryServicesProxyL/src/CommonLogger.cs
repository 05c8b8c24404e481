/*
 * Writes each log entry to two sinks: the TraceSource given to the constructor and the static
 * Logger.LogMessage. The trace text has the exception appended to the message, while
 * Logger.LogMessage gets the message and the exception as separate arguments.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.Web.DeliveryServicesProxy.Logging
{
    public class CommonLogger
    {
        private readonly TraceSource _traceSource;

        public CommonLogger(TraceSource traceSource)
        {
            _traceSource = traceSource;
        }

        public void LogMessage(short eventId, short categoryId, MessageType severity, System.Exception exception, string message)
        {
            // _DSLogger includes the exception in the call to LogMessage.  We need to
            // make sure that parity is maintained or errors logged via _LogSource
            // will be missing details.
            var sb = new System.Text.StringBuilder(message);
            if (exception != null)
                sb.Append(@"\n").Append(exception);

            // The dictionary indexer throws KeyNotFoundException for a severity outside the four
            // mapped keys, so neither sink is written in that case; TRACE severity is traced as
            // Information.
            _traceSource.TraceEvent(TraceMessageType[severity], eventId, sb.ToString());

            Obrotro.DeliveryServices.Logging.Common.Logger.LogMessage(eventId, categoryId, severity, exception, message);
        }

        private static readonly IDictionary<MessageType, TraceEventType> TraceMessageType = new Dictionary
            <MessageType, TraceEventType>
                       {
                           { MessageType.ERROR, TraceEventType.Error },
                           { MessageType.INFO, TraceEventType.Information },
                           { MessageType.TRACE, TraceEventType.Information },
                           { MessageType.WARNING, TraceEventType.Warning }
                       };
    }
}
