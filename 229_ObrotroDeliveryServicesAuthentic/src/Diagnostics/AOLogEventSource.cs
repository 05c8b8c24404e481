using System.Diagnostics.Tracing;

namespace Obrotro.DeliveryServices.Authentication.IntegratedWindows.Diagnostics
{
    /// <summary>
    /// This class declares a set of events which can be fired by the service
    /// to trace execution across various modules in the service. This event source exposes
    /// the service's tracing API. The active listener (ETW, standard output) determines where these events
    /// go to.
    /// This class is not intended to be directly instantiated, but directly called upon via
    /// the static Tracer member - for example, AOLogEventSource.Tracer.EntryTrace();
    /// </summary>
    [EventSource(Name = "Obrotro-StoreFront-IntegratedWindowsAuth-AOLog", Guid = "88C68FD3-8947-41A4-A4A5-D97102C63318")]
    public class AOLogEventSource : EventSource
    {
        /// <summary>
        /// A static singleton instance of the event source.
        /// This must be public, since it will be accessed by the consumer when they call
        /// AOLogEventSource.Tracer.EntryTrace();
        /// </summary>
        public static readonly AOLogEventSource Tracer = new AOLogEventSource();

        /// <summary>
        /// These aliases map the service's three severities onto EventLevel. Changing a mapping
        /// changes which listeners receive the events that already use it.
        /// </summary>
        private class SeverityLevel // These are well-defined, please do not change
        {
            public const EventLevel Critical = EventLevel.Critical; // events used in operational troubleshooting, and to display severe warnings/critical information to end users
            public const EventLevel Important = EventLevel.Warning;// warnings
            public const EventLevel Debug = EventLevel.Verbose; // methodEntry/exits, verbose information
        }

        /// <summary>
        /// Categories of traces
        /// </summary>
        public class Keywords
        {
            /// <summary>
            /// Keywords are bit flags, so each value must be a distinct power of two. Listeners
            /// enable categories by OR-ing them; for example, Error | StartEnd = 257.
            /// </summary>
            public const EventKeywords Error = (EventKeywords)1;
            public const EventKeywords Information = (EventKeywords)2;
            public const EventKeywords Warning = (EventKeywords)64;
            public const EventKeywords StartEnd = (EventKeywords)256;
        }

        /// <summary>
        /// Trace Entry Methods
        /// </summary>
        [  Event(eventId: 1,
                Message = "{0} Entry",//Message to be used on the ETW consumer if it can't format the event
                Level   = SeverityLevel.Debug,
                Keywords = Keywords.StartEnd)]
        public void EntryTrace(string methodName)
        {
            // The id passed to WriteEvent must equal the eventId in the attribute above.
            // EventSource builds its manifest from the attribute, so a mismatch breaks decoding of
            // the event.
            WriteEvent(1, methodName);
        }

        /// <summary>
        /// Trace Exit Methods
        /// </summary>
        [Event(eventId: 2,
                Message = "{0} Exit",//Message to be used on the ETW consumer if it can't format the event
                Level = SeverityLevel.Debug,
                Keywords = Keywords.StartEnd)]
        public void ExitTrace(string methodName)
        {
            // Id 2 here must likewise equal the attribute's eventId.
            WriteEvent(2, methodName);
        }

        /// <summary>
        /// Errors are raised at Critical level with the Error keyword. They therefore reach any
        /// listener enabled for Error, even one filtering at the strictest level.
        /// </summary>
        [Event(eventId: 3,
               Message = "Error: {0}",//Message to be used on the ETW consumer if it can't format the event
               Level = SeverityLevel.Critical,
               Keywords = Keywords.Error)]
        public void TraceErrorMsg(string message)
        {
            WriteEvent(3, message);
        }
    }
}
