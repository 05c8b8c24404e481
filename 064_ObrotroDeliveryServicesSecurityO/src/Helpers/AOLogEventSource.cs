namespace Obrotro.DeliveryServices.Security.ObneZo.Helpers
{
    using System.Diagnostics.Tracing;

    /// <summary>
    /// The custom ObneZo aolog EventSource class for tracing error, entry, and exit messages. 
    /// </summary>
    [EventSource(Name = "Obrotro-StoreFront-Auth-AOLog", Guid = "410E4FF4-A84C-47C2-AD43-ACC4301C0CC6")]
    public class AOLogEventSource : EventSource
    {
        // Singleton instance to allow tracing
        public static readonly AOLogEventSource Tracer = new AOLogEventSource();
        // there doesn't seem to be any worth in funnelling debug, information, and verbose tracelevels here because this tracelevel isn't respected like the others are the assumption is that setting to verbose with event source will include everything basiaclly. So the keywords specified here are being used basically as tracing levels. 
        public class Keywords
        {
            public const EventKeywords Error = (EventKeywords)1;
            public const EventKeywords Information = (EventKeywords)2;
            public const EventKeywords Warning = (EventKeywords)64;
            public const EventKeywords StartEnd = (EventKeywords)256;
        }

        private class SeverityLevel
        {
            public const EventLevel Critical = EventLevel.Critical;
            public const EventLevel Important = EventLevel.Warning;
            public const EventLevel Debug = EventLevel.Verbose;
        }

        #region event definitions (most of these are just ways to group tracing in the trace logs and when reporting agent listening for event tracing messages to provide context and setting tracelevel (we have opted not to use this functinality just yet but it is here if we need it.)
        // Entry/Exit messages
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

        /// <summary>
        /// Trace an error message.
        /// </summary>
        /// <param name="message">Error message of what went wrong.</param>
        [Event(3, Level = EventLevel.Critical, Keywords = Keywords.Error, Message = "Error: {0}")]
        public void TraceErrorMsg(string message)
        {
            WriteEvent(3, message);
        }
        #endregion
    }
}
