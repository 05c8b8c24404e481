namespace Obrotro.DeliveryServices.Authentication.XmlServiceAuthenticator.Diagnostics
{
    using System.Diagnostics.Tracing;

    /// <summary>
    /// Event source for the AOLog
    /// </summary>
    [EventSource(Name = "Obrotro-StoreFront-XmlServiceAuth-AOLog", Guid = "5C6E9FB1-8DC5-439A-A8E8-5EB85FA6A7C8")]
    public class AOLogEventSource : EventSource
    {
        /// <summary>
        /// Static instance of <see cref="AOLogEventSource" />
        /// </summary>
        public static readonly AOLogEventSource Tracer = new AOLogEventSource();

        /// <summary>
        /// Adds AO Log event entry trace event message 
        /// </summary>
        /// <param name="methodName">The name of the method</param>
        [Event(1, Level = EventLevel.Verbose, Message = "{0} Entry", Keywords = Keywords.StartEnd)]
        public void EntryTrace(string methodName)
        {
            // The id passed to WriteEvent must match the Event attribute id, and the arguments
            // must follow the declared parameters in order. Otherwise EventSource reports a
            // mismatch instead of writing the event.
            this.WriteEvent(1, methodName);
        }

        /// <summary>
        /// Adds AO Log event exit trace event message 
        /// </summary>
        /// <param name="methodName">The name of the method</param>
        [Event(2, Level = EventLevel.Verbose, Message = "{0} Exit", Keywords = Keywords.StartEnd)]
        public void ExitTrace(string methodName)
        {
            this.WriteEvent(2, methodName);
        }

        /// <summary>
        /// Adds AO Log event error trace event message 
        /// </summary>
        /// <param name="message">The message</param>
        [Event(3, Level = EventLevel.Critical, Message = "Error: {0}", Keywords = Keywords.Error)]
        public void TraceErrorMsg(string message)
        {
            this.WriteEvent(3, message);
        }

        private class SeverityLevel
        {
            public const EventLevel Critical = EventLevel.Critical;
            public const EventLevel Important = EventLevel.Warning;
            public const EventLevel Debug = EventLevel.Verbose;
        }

        /// <summary>
        /// Keywords for event message
        /// </summary>
        public class Keywords
        {
            /// <summary>
            /// Keywords are bit flags that listeners combine to filter events. Each value (1, 2,
            /// 64, 256) must stay a distinct power of two.
            /// </summary>
            public const EventKeywords Error = (EventKeywords)1;
            public const EventKeywords Information = (EventKeywords)2;
            public const EventKeywords Warning = (EventKeywords)64;
            public const EventKeywords StartEnd = (EventKeywords)256;
        }
    }
}
