namespace Obrotro.DeliveryServices.Authentication.Saml20.Forms.Diagnostics
{
    using System.Diagnostics.Tracing;

    /// <summary>
    /// An implementation of an event provider for use by Authenticated Only
    /// </summary>
    [EventSource(Name = "Obrotro-StoreFront-SamlFormsAuth-AOLog", Guid = "88B8B235-37D8-4C86-AEE1-ED5DD9E6271C")]
    public class AOLogEventSource : EventSource
    {
        /// <summary>
        /// Initializes a new instance of the AOLogEventSource class
        /// </summary>
        public static readonly AOLogEventSource Tracer = new AOLogEventSource();

        /// <summary>Defines the start of a trace method.</summary>
        /// <param name="methodName">The method name.</param>
        [Event(1, Message = "{0} Entry", Level = EventLevel.Verbose, Keywords = Keywords.StartEnd)]
        public void EntryTrace(string methodName)
        {
            // The event id passed to WriteEvent must match the id in the Event attribute, or the
            // event is recorded wrongly.
            this.WriteEvent(1, methodName);
        }

        /// <summary>Defines the end of a method trace.</summary>
        /// <param name="methodName">The method name.</param>
        [Event(2, Message = "{0} Exit", Level = EventLevel.Verbose, Keywords = Keywords.StartEnd)]
        public void ExitTrace(string methodName)
        {
            this.WriteEvent(2, methodName);
        }

        /// <summary>Defines a single error from within a trace session.</summary>
        /// <param name="message">The message to trace.</param>
        [Event(3, Message = "Error: {0}", Level = EventLevel.Critical, Keywords = Keywords.Error)]
        public void TraceErrorMsg(string message)
        {
            this.WriteEvent(3, message);
        }

        /// <summary>
        /// Provides abstractions from the event log messages.
        /// </summary>
        private class SeverityLevel
        {
            /// <summary>
            /// These constants map local severity names onto EventLevel values. Important is
            /// Warning and Debug is Verbose.
            /// </summary>
            public const EventLevel Critical = EventLevel.Critical;
            public const EventLevel Important = EventLevel.Warning;
            public const EventLevel Debug = EventLevel.Verbose;
        }

        /// <summary>
        /// Define an trace keyword set to categorize events.
        /// </summary>
        public class Keywords
        {
            /// <summary>
            /// The keywords are bit flags, so each value must stay a distinct single bit to allow
            /// filtering by combining them.
            /// </summary>
            public const EventKeywords Error = (EventKeywords)0x0001;
            public const EventKeywords Information = (EventKeywords)0x0002;
            public const EventKeywords Warning = (EventKeywords)0x0040;
            public const EventKeywords StartEnd = (EventKeywords)0x0100;
        }
    }
}
