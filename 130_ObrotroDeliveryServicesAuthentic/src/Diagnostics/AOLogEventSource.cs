/*
 * Publishes diagnostic events through .NET EventSource. Method entry and exit go out at verbose
 * level under the StartEnd keyword, and error messages go out at critical level under the Error
 * keyword. Callers share the single Tracer instance, and listeners filter what they receive by
 * level and by keyword bits.
 */
using System.Diagnostics.Tracing;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics
{
    [EventSource(Name = "Obrotro-StoreFront-CloudFormsAuth-AOLog", Guid = "84CC211A-D445-4D6A-AC5C-CDDBE1784032")]
    public class AOLogEventSource: EventSource
    {
        /// <summary>
        /// One static instance serves every caller, so each event is written through the same
        /// registered source name and Guid.
        /// </summary>
        public static readonly AOLogEventSource Tracer = new AOLogEventSource();

        // Custom keywords.
        public class Keywords
        {
            /// <summary>
            /// Each keyword value is a distinct bit flag, so a listener can enable any combination
            /// of them by OR-ing the masks together.
            /// </summary>
            public const EventKeywords Error = (EventKeywords)0x00001;
            public const EventKeywords Information = (EventKeywords)0x00002;
            public const EventKeywords Warning = (EventKeywords)0x00040;
            //Custom Keyword for entry/exit
            public const EventKeywords StartEnd = (EventKeywords)0x00100;
        }

        // Custom severity levels.
        private class SeverityLevel
        {
            public const EventLevel Critical = EventLevel.Critical;
            public const EventLevel Important = EventLevel.Warning;
            public const EventLevel Debug = EventLevel.Verbose;
        }

        [Event(eventId: 1, Message = "{0} Entry", Level = (EventLevel.Verbose), Keywords = Keywords.StartEnd)]
        public void EntryTrace(string methodName)
        {
            // The id passed to WriteEvent must equal the eventId in the attribute above, so that
            // the event maps to its declared message, level and keyword.
            WriteEvent(1, methodName);
        }

        [Event(eventId: 2, Message = "{0} Exit", Level = (EventLevel.Verbose), Keywords = Keywords.StartEnd)]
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
