/*
 * Defines an EventSource that publishes method entry, method exit and error events under a fixed
 * provider name and GUID. All logging goes through the single shared Tracer instance. Listeners
 * pick events by the keyword flags and levels declared on each event.
 */
using System.Diagnostics.Tracing;

namespace Obrotro.DeliveryServicesClients.Sessions.Diagnostics
{
    [EventSource(Name = "Obrotro-StoreFront-DeliveryServicesClientsSessions-AOLog", Guid = "307D212F-8F65-4CC4-A297-3FBE916AFA86")]
    public class AOLogEventSource : EventSource
    {
        public class Keywords
        {
            /// <summary>
            /// Keyword values are separate bit flags, so a listener can combine them with a bitwise
            /// OR; for example, Error | StartEnd is 0x101.
            /// </summary>
            public const EventKeywords Error = (EventKeywords)1;
            public const EventKeywords Information = (EventKeywords)2;
            public const EventKeywords Warning = (EventKeywords)0x40;
            public const EventKeywords StartEnd = (EventKeywords)0x100;
        }

        private class SeverityLevel
        {
            public const EventLevel Critical = EventLevel.Critical;
            public const EventLevel Important = EventLevel.Warning;
            public const EventLevel Debug = EventLevel.Verbose;
        }

        /// <summary>
        /// This is one process-wide instance, and every caller logs through this field rather than
        /// creating its own source.
        /// </summary>
        public static readonly AOLogEventSource Tracer = new AOLogEventSource();

        [Event(1, Message = "{0} Entry", Level = EventLevel.Verbose, Keywords = Keywords.StartEnd)]
        public void EntryTrace(string methodName)
        {
            // The ID passed to WriteEvent must match the ID in the Event attribute above, or the
            // event is reported under the wrong metadata.
            WriteEvent(1, methodName);
        }

        [Event(2, Message = "{0} Exit", Level = EventLevel.Verbose, Keywords = Keywords.StartEnd)]
        public void ExitTrace(string methodName)
        {
            WriteEvent(2, methodName);
        }

        [Event(3, Message = "Error: {0}", Level = EventLevel.Critical, Keywords = Keywords.Error)]
        public void TraceErrorMsg(string message)
        {
            WriteEvent(3, message);
        }
    }
}
