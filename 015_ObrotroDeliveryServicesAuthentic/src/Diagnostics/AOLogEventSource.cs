/*
 * Defines an EventSource with three events: verbose entry and exit traces tagged StartEnd, and
 * critical error messages tagged Error. Callers write through the shared static Tracer instance.
 */
using System.Diagnostics.Tracing;

namespace Obrotro.DeliveryServices.Authentication.MireTor.Diagnostics
{
    /// <summary>
    /// Trace source for the Authentication.MireTor Web Service.
    /// </summary>
    [EventSource(Name = "Obrotro-StoreFront-FederationAuth-AOLog",
        Guid = "4A847AAF-731C-4CE7-8818-7648D27BBE50")]
    public class AOLogEventSource : EventSource
    {
        [Event(1, Message = "{0} Entry", Level = EventLevel.Verbose, Keywords = Keywords.StartEnd)]
        public void EntryTrace(string methodName)
        {
            // The id passed to WriteEvent must match the id in the Event attribute, or event
            // tracing reports a mismatch.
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

        /// <summary>
        /// One shared instance, since an EventSource name and Guid should be registered only once
        /// per process.
        /// </summary>
        public static readonly AOLogEventSource Tracer = new AOLogEventSource();

        // Event Levels
        private class SeverityLevel
        {
            /// <summary>
            /// Important maps to Warning and Debug to Verbose.
            /// </summary>
            public const EventLevel Critical = EventLevel.Critical;
            public const EventLevel Important = EventLevel.Warning;
            public const EventLevel Debug = EventLevel.Verbose;
        }

        // Event Keywords
        public class Keywords
        {
            /// <summary>
            /// Keywords are single-bit flags so listeners can enable several at once by OR-ing
            /// them.
            /// </summary>
            public const EventKeywords Error = (EventKeywords)1;
            public const EventKeywords Information = (EventKeywords)2;
            public const EventKeywords Warning = (EventKeywords)64;
            public const EventKeywords StartEnd = (EventKeywords)256;
        }
    }
}
