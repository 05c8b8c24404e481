/*
 * Defines an ETW event source with three events: method entry and exit traces at verbose level
 * under the StartEnd keyword, and error messages at critical level under the Error keyword.
 * Callers go through the shared Tracer instance, and each method passes its event id and one
 * string argument to WriteEvent.
 */
using System;
using System.Diagnostics.Tracing;

namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Diagnostics
{
    [EventSource(Name = "Obrotro-StoreFront-FormsProtocol-AOLog", Guid = "27D5258D-65C1-4661-92A6-1B26E4F6CE0F")]
    public class AOLogEventSource : EventSource
    {
        /// <summary>
        /// Instance of AOLogEventSource, which is used for generation tracing code
        /// </summary>
        public static readonly AOLogEventSource Tracer = new AOLogEventSource();

        /// <summary>
        /// Maps local severity names onto EventLevel values so the Event attributes read by
        /// severity; note that Important maps to Warning.
        /// </summary>
        private class SeverityLevel
        {
            public const EventLevel Critical = EventLevel.Critical;
            public const EventLevel Important = EventLevel.Warning;
            public const EventLevel Debug = EventLevel.Verbose;
        }

        /// <summary>
        /// Each keyword is a distinct bit, so a listener can combine them in a mask; for example
        /// 0x01 | 0x100 enables both the error and the entry/exit events.
        /// </summary>
        public class Keywords
        {
            public const EventKeywords Error = (EventKeywords) 0x01L;
            public const EventKeywords Information = (EventKeywords) 0x02L;
            public const EventKeywords Warning = (EventKeywords) 0x40L;
            public const EventKeywords StartEnd = (EventKeywords) 0x100L;
        }

        [Event(1, Level = SeverityLevel.Debug, Message = "{0} Entry", Keywords = Keywords.StartEnd)]
        public void EntryTrace(string methodName)
        {
            // The id passed to WriteEvent must match the id in this method's Event attribute,
            // because EventSource pairs them.
            WriteEvent(1, methodName);
        }

        [Event(2, Level = SeverityLevel.Debug, Message = "{0} Exit", Keywords = Keywords.StartEnd)]
        public void ExitTrace(string methodName)
        {
            WriteEvent(2, methodName);
        }

        [Event(3, Level = SeverityLevel.Critical, Message = "Error: {0}", Keywords = Keywords.Error)]
        public void TraceErrorMsg(string message)
        {
            WriteEvent(3, message);
        }
    }

}
