/*
 * Defines an ETW event source with a fixed name and GUID and exposes one static instance through
 * Tracer. It has verbose entry and exit events and a critical error event, which listeners can
 * filter by level and keyword.
 */
using System.Diagnostics.Tracing;

namespace Obrotro.DeliveryServices.Authentication.Services.Helpers
{
    [EventSource(Name = "Obrotro-StoreFront-AuthCore-AOLog", Guid = "4F2A8C68-C3D0-45D6-91E5-8642286FBA22")]
    public class AOLogEventSource : EventSource
    {
        public static readonly AOLogEventSource Tracer;

        static AOLogEventSource()
        {
            Tracer = new AOLogEventSource();
        }

        /// <summary>
        /// Maps severity names to ETW levels: Important to Warning and Debug to Verbose.
        /// </summary>
        private class SeverityLevel
        {
            public const EventLevel Critical = EventLevel.Critical;
            public const EventLevel Important = EventLevel.Warning;
            public const EventLevel Debug = EventLevel.Verbose;
        }

        public class Keywords
        {
            public const EventKeywords Error = (EventKeywords)1;
            public const EventKeywords Information = (EventKeywords)2;
            public const EventKeywords Warning = (EventKeywords)64;
            public const EventKeywords StartEnd = (EventKeywords)256;
        }

        /// <summary>
        /// The event ids in the attributes must match the ids passed to WriteEvent. Keyword 256 on
        /// the entry and exit events equals Keywords.StartEnd, and keyword 1 on the error event
        /// equals Keywords.Error.
        /// </summary>
        [Event(1, Message = "{0} Entry", Level = EventLevel.Verbose, Keywords = (EventKeywords)256)]
        public void EntryTrace(string methodName)
        {
            WriteEvent(1, methodName);
        }

        [Event(2, Message = "{0} Exit", Level = EventLevel.Verbose, Keywords = (EventKeywords)256)]
        public void ExitTrace(string methodName)
        {
            WriteEvent(2, methodName);
        }

        [Event(3, Message = "Error: {0}", Level = EventLevel.Critical, Keywords = (EventKeywords)1)]
        public void TraceErrorMsg(string message)
        {
            WriteEvent(3, message);
        }
    }
}
