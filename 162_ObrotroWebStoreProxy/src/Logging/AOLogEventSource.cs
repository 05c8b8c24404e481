/*
 * Declares an ETW event source with a fixed name and GUID. Code writes method entry, exit and
 * error messages through the shared Tracer instance.
 */
using System.Diagnostics.Tracing;

namespace Obrotro.Web.StoreProxy.Logging
{
    [EventSource(Name = "Obrotro-StoreFront-StoreProxyControllers-AOLog",
    Guid = "C43F5E98-B888-4822-83FE-D9728955C980")]
    public class AOLogEventSource : EventSource
    {
        public static readonly AOLogEventSource Tracer = new AOLogEventSource();

        public class Keywords
        {
            /// <summary>
            /// Each keyword is a distinct bit, so listeners can enable any combination of them.
            /// </summary>
            public const EventKeywords Error = (EventKeywords)1;
            public const EventKeywords Information = (EventKeywords)2;
            public const EventKeywords Warning = (EventKeywords)64;
            public const EventKeywords StartEnd = (EventKeywords)256;
        }

        class SeverityLevel
        {
            public const EventLevel Critical = EventLevel.Critical;
            public const EventLevel Important = EventLevel.Warning;
            public const EventLevel Debug = EventLevel.Verbose;
        }

        /// <summary>
        /// The Event id must equal the id passed to WriteEvent, and methodName fills the {0}
        /// placeholder.
        /// </summary>
        [Event(1, Message = "{0} Entry", Level = EventLevel.Verbose, Keywords = Keywords.StartEnd)]
        public void EntryTrace(string methodName)
        {
            WriteEvent(1, methodName);
        }

        [Event(2, Message = "{0} Exit", Level = EventLevel.Verbose, Keywords = Keywords.StartEnd)]
        public void ExitTrace(string methodName)
        {
            WriteEvent(2, methodName);
        }

        /// <summary>
        /// Critical is the highest level, so a listener enabled for the Error keyword receives
        /// these events at any level setting.
        /// </summary>
        [Event(3, Message = "Error: {0}", Level = EventLevel.Critical, Keywords = Keywords.Error)]
        public void TraceErrorMsg(string message)
        {
            WriteEvent(3, message);
        }
    }
}
