/*
 * Defines an EventSource with three events, method entry, method exit and error message, published
 * through the single static instance Tracer. Entry and exit are logged at Verbose under the
 * StartEnd keyword; errors are logged at Critical under the Error keyword.
 */
using System.Diagnostics.Tracing;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.Diagnostics
{
    [EventSource(Name = "Obrotro-StoreFront-ResourcesCoreWing-AOLog", Guid = "3C732E8C-B146-49AD-A4F8-56557BA141B2")]
    public class AOLogEventSource : EventSource
    {
        private class SeverityLevel
        {
            public const EventLevel Critical = EventLevel.Critical;
            public const EventLevel Important = EventLevel.Warning;
            public const EventLevel Debug = EventLevel.Verbose;
        }
        
        /// <summary>
        /// Each keyword is a distinct bit (1, 2, 64, 256), so listeners can enable any combination
        /// by OR-ing them.
        /// </summary>
        public class Keywords
        {
            public const EventKeywords Error = (EventKeywords)1;
            public const EventKeywords Information = (EventKeywords)2;
            public const EventKeywords Warning = (EventKeywords)64;
            public const EventKeywords StartEnd = (EventKeywords)256;
        }

        /// <summary>
        /// Shared instance that callers log through.
        /// </summary>
        public static readonly AOLogEventSource Tracer = new AOLogEventSource();
       
        [Event(1, Message = "{0} Entry", Level = EventLevel.Verbose, Keywords = Keywords.StartEnd)]
        public void EntryTrace(string methodName)
        {
            // The id passed to WriteEvent must equal the id in the Event attribute above for the
            // event to be described correctly.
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
