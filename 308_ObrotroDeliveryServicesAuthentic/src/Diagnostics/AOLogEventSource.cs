/*
 * An ETW event source for certificate authentication, exposed through the single shared instance
 * Tracer. It defines three events: verbose method entry and exit traces under the StartEnd
 * keyword, and a critical error message under the Error keyword.
 */
using System;
using System.Diagnostics.Tracing;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Authentication.Certificate.Diagnostics
{
    [EventSource(Name = "Obrotro-StoreFront-CertAuth-AOLog", Guid = "18A4FF27-572C-4485-B22D-FEAFAD146277")]
    public class AOLogEventSource : EventSource
    {            
        /// <summary>
        /// All callers write through this one instance rather than creating their own sources.
        /// </summary>
        public static readonly AOLogEventSource Tracer = new AOLogEventSource();

        #region Issue enhanced diagnostic logging events

        //It is a best practice to set the level explicitly. 
        private class SeverityLevel
        {
            public const EventLevel Critical = EventLevel.Critical;
            public const EventLevel Important = EventLevel.Warning;
            public const EventLevel Debug = EventLevel.Verbose;
        }

        public class Keywords
        {
            /// <summary>
            /// Each keyword is a single bit, so listeners can combine them as a mask; for example,
            /// Error with StartEnd is 257.
            /// </summary>
            public const EventKeywords Error = (EventKeywords)1L;
            public const EventKeywords Information = (EventKeywords)2L;
            public const EventKeywords Warning = (EventKeywords)64L;
            public const EventKeywords StartEnd = (EventKeywords)256L;
        }

        /// <summary>
        /// Each Event attribute's id must equal the id passed to WriteEvent, and the Message
        /// placeholder {0} is filled from the method's argument.
        /// </summary>
        [Event(1, Message = "{0} Entry", Level = EventLevel.Verbose, Keywords = Keywords.StartEnd)]
        public void EntryTrace(string methodName)
        {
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

        #endregion
    }
}
