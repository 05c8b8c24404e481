/*
 * Publishes an event source through one shared instance, writing method entry, exit and error
 * messages as events. The private severity constants and the public keyword flags feed each Event
 * attribute, so a listener can filter entry/exit tracing apart from errors.
 */
using System.Diagnostics.Tracing;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.Diagnostics
{
    [EventSource(Name = "Obrotro-StoreFront-ResourcesCoreWingWeb-AOLog", Guid = "7140CC8D-DEB2-4D97-A745-C32730264DC6")]
    public class AOLogEventSource : EventSource
    {
        public static readonly AOLogEventSource Tracer = new AOLogEventSource();

        /// <summary>Centralized list of the severity levels used for TraceEvent calls.</summary>
        private class SeverityLevel
        {
            public const EventLevel Critical = EventLevel.Critical;
            public const EventLevel Important = EventLevel.Warning;
            public const EventLevel Debug = EventLevel.Verbose;
        }

        public class Keywords
        {
            /// <summary>
            /// Each keyword is a separate bit, so a listener can combine them in one mask.
            /// </summary>
            public const EventKeywords Error = (EventKeywords)1;
            public const EventKeywords Information = (EventKeywords)2;
            public const EventKeywords Warning = (EventKeywords)64;
            public const EventKeywords StartEnd = (EventKeywords)256;
        }

        /// <summary>
        /// The ID in each Event attribute must match the ID passed to WriteEvent in that method.
        /// </summary>
        [Event(1, Message = "{0} Entry", Level = SeverityLevel.Debug, Keywords = Keywords.StartEnd)]
        public void EntryTrace(string methodName)
        {
            WriteEvent(1, methodName);
        }

        [Event(2, Message = "{0} Exit", Level = SeverityLevel.Debug, Keywords = Keywords.StartEnd)]
        public void ExitTrace(string methodName)
        {
            WriteEvent(2, methodName);
        }

        /// <summary>
        /// Errors use Critical level and the Error keyword, unlike the Verbose entry/exit events.
        /// </summary>
        [Event(3, Message = "Error: {0}", Level = SeverityLevel.Critical, Keywords = Keywords.Error)]
        public void TraceErrorMsg(string message)
        {
            WriteEvent(3, message);
        }
    }
}
