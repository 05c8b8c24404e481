/*
 * Publishes method entry, exit and error events through .NET EventSource, via the single shared
 * Tracer instance. Entry and exit events are Verbose and tagged StartEnd. Errors are Critical and
 * tagged Error, so a listener can enable the two kinds separately by level and keyword.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Tracing;

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon.Diagnostics
{
    [EventSource(Name = "Obrotro-StoreFront-ExplicitFormsCommon-AOLog",
        Guid = "3D359216-46A4-4D2D-9E1B-26618407D4D1")]
    public class AOLogEventSource : EventSource
    {
        static public readonly AOLogEventSource Tracer = new AOLogEventSource();

        #region Event IDs

        /// <summary>
        /// The ID in each Event attribute must match the number passed to WriteEvent in its method,
        /// as EventSource requires.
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

        #region Keywords

        public class Keywords
        {
            /// <summary>
            /// Each keyword is a distinct single bit, so several can be combined in one listener
            /// mask.
            /// </summary>
            public const EventKeywords Error = (EventKeywords)1L;
            public const EventKeywords Information = (EventKeywords)2L;
            public const EventKeywords Warning = (EventKeywords)64L;
            public const EventKeywords StartEnd = (EventKeywords)256L;
        }

        #endregion
        #region event severity levels 

        private class SeverityLevel
        {
            public const EventLevel Critical = EventLevel.Critical;
            public const EventLevel Important = EventLevel.Warning;
            public const EventLevel Debug = EventLevel.Verbose;
        }
        #endregion

    }
}
