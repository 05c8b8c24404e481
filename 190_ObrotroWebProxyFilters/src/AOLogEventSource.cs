using System.Diagnostics.Tracing;

namespace Obrotro.Web.Proxy.Filters
{
    [EventSource(Name = "Obrotro-StoreFront-Filters-AOLog", Guid = "33195324-83DF-43B4-8A67-DEFDF24E3E0F")]
    public class AOLogEventSource : EventSource
    {
        public static readonly AOLogEventSource Tracer = new AOLogEventSource();
        private class SeverityLevel
        {   // We don't use an enum to avoid migration issues from older/newer versions of the .NET Framework's enum
            public const EventLevel Critical = EventLevel.Critical; // Lost data, asserts.
            public const EventLevel Important = EventLevel.Warning;   // Significant events, but not errors.
            public const EventLevel Debug = EventLevel.Verbose;             // Debug only.
        }
        public class Keywords
	    {   // This class is used to provide bitvector values for the event
            public const EventKeywords Error = (EventKeywords)0x0001;
            public const EventKeywords Information = (EventKeywords)0x0002;
            public const EventKeywords Warning = (EventKeywords)0x0040;
            public const EventKeywords StartEnd = (EventKeywords)0x100;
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
