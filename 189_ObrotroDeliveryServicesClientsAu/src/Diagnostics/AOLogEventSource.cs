/*
 * Declares an ETW event source with one shared instance, Tracer, that emits three events: method
 * entry, method exit and an error message. Entry and exit are Verbose events under the StartEnd
 * keyword. The error event is Critical under the Error keyword, so listeners can filter by level
 * and keyword.
 */
using System.Diagnostics.Tracing;

namespace Obrotro.DeliveryServicesClients.Authentication.Diagnostics
{
    [EventSource(Name = "Obrotro-StoreFront-DeliveryServicesClientsAuth-AOLog", Guid = "55830724-863A-46D9-AD11-4631528E991B")]
    public class AOLogEventSource : EventSource
    {
        /// <summary>
        /// EventSource is meant to have a single instance per source name, so all code should log
        /// through this field rather than create new instances.
        /// </summary>
        public static readonly AOLogEventSource Tracer = new AOLogEventSource();

        private class SeverityLevel
        {
            public const EventLevel Critical = EventLevel.Critical;
            /// <summary>
            /// Important maps to Warning and Debug maps to Verbose.
            /// </summary>
            public const EventLevel Important = EventLevel.Warning;
            public const EventLevel Debug = EventLevel.Verbose;
        }

        public class Keywords
        {
            /// <summary>
            /// The keyword values are distinct single bits, 1, 2, 0x40 and 0x100, so a listener can
            /// enable any combination by OR-ing them.
            /// </summary>
            public const EventKeywords Error = (EventKeywords)1;
            public const EventKeywords Information = (EventKeywords)2;
            public const EventKeywords Warning = (EventKeywords)0x0040;
            public const EventKeywords StartEnd = (EventKeywords)0x0100;
        }
        #region EventSource Tracers

        /// <summary>
        /// The id in each Event attribute must equal the id passed to WriteEvent, as 1, 2 and 3 do
        /// here. Otherwise the event source reports a manifest error.
        /// </summary>
        [Event(1, Level = EventLevel.Verbose, Message = "{0} Entry", Keywords = Keywords.StartEnd)]
        public void EntryTrace(string methodName)
        {
            WriteEvent(1, methodName);
        }

        [Event(2, Level = EventLevel.Verbose, Message = "{0} Exit", Keywords = Keywords.StartEnd)]
        public void ExitTrace(string methodName)
        {
            WriteEvent(2, methodName);
        }
        [Event(3, Level = EventLevel.Critical, Message = "Error: {0}", Keywords = Keywords.Error)]
        public void TraceErrorMsg(string message)
        {
            WriteEvent(3, message);
        }
        #endregion
    }
}
