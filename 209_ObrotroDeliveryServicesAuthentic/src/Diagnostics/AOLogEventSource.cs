/*
 * Event Tracing for Windows source for this module, with one shared static instance. It defines
 * three events: entry and exit traces at Verbose level under the StartEnd keyword, and error
 * messages at Critical level under the Error keyword. Each Event attribute id must equal the first
 * argument passed to WriteEvent in its method, or the event is not written as declared.
 */
using System.Diagnostics.Tracing;

namespace Obrotro.DeliveryServices.Authentication.HttpBasic.Diagnostics
{
    [EventSource(Name = "Obrotro-StoreFront-HttpBasicAuth-AOLog", Guid = "EBFE6B2F-926A-4F04-866F-8C76C1D1E9A1")]
    public class AOLogEventSource : EventSource
    {
        public static readonly AOLogEventSource Tracer = new AOLogEventSource();

        private class SeverityLevel
        {
            public const EventLevel Critical = EventLevel.Critical;
            public const EventLevel Important = EventLevel.Warning;
            public const EventLevel Debug = EventLevel.Verbose;
        }

        /// <summary>
        /// Keyword values are bit flags, so listeners can combine them to choose which groups of
        /// events they receive.
        /// </summary>
        public class Keywords
        {
            public const EventKeywords Error = (EventKeywords) 0x0001;
            public const EventKeywords Information = (EventKeywords) 0x0002;
            public const EventKeywords Warning = (EventKeywords) 0x0040;
            public const EventKeywords StartEnd = (EventKeywords) 0x0100;
        }

        [Event(1, Level = EventLevel.Verbose, Keywords = Keywords.StartEnd, Message = "{0} Entry")]
        public void EntryTrace(string methodName)
        {
            WriteEvent(1, methodName);
        }

        [Event(2, Level = EventLevel.Verbose, Keywords = Keywords.StartEnd, Message = "{0} Exit")]
        public void ExitTrace(string methodName)
        {
            WriteEvent(2, methodName);
        }

        [Event(3, Level = EventLevel.Critical, Keywords = Keywords.Error, Message = "Error: {0}")]
        public void TraceErrorMsg(string message)
        {
            WriteEvent(3, message);
        }
    }
}
