/*
 * Defines an ETW event source that exposes entry, exit and error events through one shared
 * instance. Each public method writes its argument under the event id given in its own Event
 * attribute. Keywords tag the events as start/end or error, so a listener can filter on them.
 */
using System.Diagnostics.Tracing;

namespace Obrotro.DeliveryServices.PnaProtocol.Authentication
{
    [EventSource(Name = "Obrotro-StoreFront-PnaAuth-AOLog", Guid = "B9B1641F-39C2-4FFD-BEF7-1257F007119D")]
    public class AOLogEventSource : EventSource
    {
        public static readonly AOLogEventSource Tracer = new AOLogEventSource();

        /// <summary>
        /// The id passed to WriteEvent must equal the id in the attribute. Entry and exit events
        /// are Verbose, so a listener has to enable that level and the StartEnd keyword to receive
        /// them.
        /// </summary>
        [Event(1, Message = "{0} Entry", Keywords = Keywords.StartEnd, Level = EventLevel.Verbose)]
        public void EntryTrace(string methodName) { WriteEvent(1, methodName); }
        [Event(2, Message = "{0} Exit", Keywords = Keywords.StartEnd, Level = EventLevel.Verbose)]
        public void ExitTrace(string methodName) { WriteEvent(2, methodName); }
        /// <summary>
        /// Errors are written at Critical level under the Error keyword, so they show up at any
        /// enabled level.
        /// </summary>
        [Event(3, Message = "Error: {0}", Keywords = Keywords.Error, Level = EventLevel.Critical)]
        public void TraceErrorMsg(string message) { WriteEvent(3, message); }

        /// <summary>
        /// Maps local severity names onto EventLevel values: Important becomes Warning and Debug
        /// becomes Verbose.
        /// </summary>
        private class SeverityLevel
        {
            public const EventLevel Critical = EventLevel.Critical;
            public const EventLevel Important = EventLevel.Warning;
            public const EventLevel Debug = EventLevel.Verbose;
        }

        /// <summary>
        /// Each keyword is a distinct bit (1, 2, 64, 256), so listeners can OR them together into
        /// one enable mask.
        /// </summary>
        public class Keywords
        {
            public const EventKeywords Error = (EventKeywords)1L;
            public const EventKeywords Information = (EventKeywords)2L;
            public const EventKeywords Warning = (EventKeywords)64L;
            public const EventKeywords StartEnd = (EventKeywords)256L;
        }
    }
}
