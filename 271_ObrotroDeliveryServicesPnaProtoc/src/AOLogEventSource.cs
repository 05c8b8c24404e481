using System.Diagnostics.Tracing;

#pragma warning disable SA1600 // Elements should be documented
namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
#pragma warning restore SA1600 // Elements should be documented

    /// <summary>
    /// Class defining ETW logging events
    /// </summary>
    [EventSource(Name = "Obrotro-StoreFront-PnaResources-AOLog", Guid = "FB10E57D-5371-40D4-B328-F521E68F3468")]
    public class AOLogEventSource : EventSource
    {
        /// <summary>
        /// Instance 
        /// </summary>
        public static readonly AOLogEventSource Tracer = new AOLogEventSource();

        /// <summary>
        /// Log an entry event in the method
        /// </summary>
        /// <param name="methodName">name of the method in which it is called</param>
        [Event((int)EventId.EntryTrace, Message = "{0} Entry", Level = EventLevel.Verbose, Keywords = Keywords.StartEnd)]
        public void EntryTrace(string methodName)
        {
            // The ID passed to WriteEvent and the argument list must match the Event attribute, or
            // EventSource reports a manifest mismatch.
            this.WriteEvent((int)EventId.EntryTrace, methodName);
        }

        /// <summary>
        /// Log an exit event in the method
        /// </summary>
        /// <param name="methodName">name of the method in which it is called</param>
        [Event((int)EventId.ExitTrace, Message = "{0} Exit", Level = EventLevel.Verbose, Keywords = Keywords.StartEnd)]
        public void ExitTrace(string methodName)
        {
            this.WriteEvent((int)EventId.ExitTrace, methodName);
        }

        /// <summary>
        /// Log an error message
        /// </summary>
        /// <param name="message">error message</param>
        [Event((int)EventId.ErrorMessage, Message = "Error: {0}", Level = SeverityLevel.Critical, Keywords = Keywords.Error)]
        public void TraceErrorMsg(string message)
        {
            // Logged at Critical level under the Error keyword, so a session enabling only
            // StartEnd does not receive it.
            this.WriteEvent((int)EventId.ErrorMessage, message);
        }

        private enum EventId
        {
            EntryTrace = 1,
            ExitTrace = 2,
            ErrorMessage = 3
        }

        /// <summary>
        /// Define the severity levels that are used for logging.
        /// </summary>
        private class SeverityLevel
        {
            // The error is critical, no user action required;
            // will get server side log only. NB: EventLevel.Critical present here for purpose of ETW documentation.

            public const EventLevel Critical = EventLevel.Critical;

            // Cases of illegal user inputs or misconfiguration issues; log for alert;
            // will get server side log only. NB: EventLevel.Warning present here for purpose of ETW documentation.

            public const EventLevel Important = EventLevel.Warning;

            // Diagnostic data; no user action or alert;
            // will get server side log only. NB: EventLevel.Verbose present here for purpose of ETW documentation.

            public const EventLevel Debug = EventLevel.Verbose;
        }

        /// <summary>
        /// Define keywords to filter out certain type of trace events.
        /// </summary>
        public class Keywords
        {
            /// <summary>
            /// Keywords are bit flags that sessions OR together, so each new keyword needs an
            /// unused power of two. Example: Error|StartEnd is 257.
            /// </summary>
            public const EventKeywords Error = (EventKeywords)1;       // These are errors which are including exceptions we catch, but not CTX exceptions.

            public const EventKeywords Information = (EventKeywords)2; // This is for showing deviation from the normal flow.

            public const EventKeywords Warning = (EventKeywords)64;    // WARNING. This is for showing deviation from the normal flow, particularly as an effort to avoid future error.

            /// <summary>
            /// Entry and exit events are Verbose, so a session needs Verbose level as well as this
            /// keyword to see them.
            /// </summary>
            public const EventKeywords StartEnd = (EventKeywords)256;  // For tracing the start and end of functions. Mostly useful for JIT investigation.
        }
    }
}
