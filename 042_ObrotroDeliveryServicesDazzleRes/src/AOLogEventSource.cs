/*
 * Defines a tracing event source that emits one event per call site, each with a fixed numeric id,
 * a severity level and a keyword group that listeners can filter on. Callers reach it through the
 * single static instance `Tracer`. Every public event method first checks the shared static flag
 * `IsToggledOff`, then passes its arguments to a `WriteEvent` overload under the same id as its
 * `Event` attribute. For the two argument shapes `(string, string, int)` and `(string, string,
 * string, string, int)`, the class supplies its own `NonEvent` overloads that pin the strings and
 * hand raw descriptors to `WriteEventCore`.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Tracing;

namespace Obrotro.DeliveryServices.DazzleResources.Web
{
    /// <summary>
    /// Listeners enable this provider by this name or Guid, so changing either detaches existing
    /// trace sessions and collectors.
    /// </summary>
    [EventSource(Name = "Obrotro-StoreFront-DazzleResources-AOLog", Guid = "0BD46594-2503-4433-82E1-F8C8C7235468")]
    public class AOLogEventSource : EventSource
    {
        /// <summary>
        /// Callers log through this one shared instance; creating more instances of the same
        /// provider in a process is not supported by EventSource.
        /// </summary>
        public static readonly AOLogEventSource Tracer = new AOLogEventSource();

        /// <summary>
        /// This class itself reads only `IsToggledOff`; this constant just gives the name under
        /// which that toggle is identified.
        /// </summary>
        public const string FeatureToggleName = "Obrotro.DeliveryServices.DazzleResources.Web.AlwaysOnTracing";

        /// <summary>
        /// This flag is static and shared by all callers, and nothing synchronizes it. While it is
        /// true, every event method returns before `WriteEvent`, so no event is written even if a
        /// listener has enabled the provider.
        /// </summary>
        public static bool IsToggledOff { get; set; }

        //Severity levels
        private class SeverityLevel
        {
            /// <summary>
            /// These aliases rename the standard levels. Important is Warning and Debug is Verbose,
            /// so a listener enabled at Informational receives Critical and Important events but no
            /// Debug ones.
            /// </summary>
            public const EventLevel Critical = EventLevel.Critical;
            public const EventLevel Important = EventLevel.Warning;
            public const EventLevel Debug = EventLevel.Verbose;
        }

        //Keywords, allow for logical groups of events that can be filtered
	    [SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames",
            Justification = "API Uses EventKeywords to allow for flagable groups")]
        public class Keywords
        {
            /// <summary>
            /// The keyword values are single bits so they can be OR-ed into a listener's mask. For
            /// example, a mask of 257 (1 | 256) receives Error and StartEnd events but not
            /// Information or Warning ones.
            /// </summary>
            public const EventKeywords Error     = (EventKeywords)1;
            public const EventKeywords Information     = (EventKeywords)2;
            public const EventKeywords Warning   = (EventKeywords)64;
            public const EventKeywords StartEnd = (EventKeywords)256;
        }

        /// <summary>
        /// The id in each attribute must equal the id passed to `WriteEvent` inside the method.
        /// Message placeholders index the method parameters in order, so here `{1}` is `methodName`
        /// and `{0}` is `contextID`.
        /// </summary>
        [Event(1, Message = "{1} Entry, ContextId: {0}", 
            Level = SeverityLevel.Debug, Keywords = Keywords.StartEnd)]
        public void EntryTrace(string contextID,
            string methodName)
        {
            // The toggle is tested before any argument is marshalled, so a toggled-off source does
            // no work beyond this check.
            if (IsToggledOff) return; 
            // Two strings match the base class overload directly.
            WriteEvent(1, contextID, methodName);
        }

        [Event(2, Message = "Exit {1}, ContextId: {0}", 
            Level = SeverityLevel.Debug, Keywords = Keywords.StartEnd)]
        public void ExitTrace(string contextID,
            string methodName)
        {
            if (IsToggledOff) return; 
            WriteEvent(2, contextID, methodName);
        }

        /// <summary>
        /// Error and warning messages both use the Critical level; they are told apart only by
        /// keyword (Error vs Warning).
        /// </summary>
        [Event(3, Message = "Error: {1}, ContextId: {0}", 
            Level = SeverityLevel.Critical, Keywords = Keywords.Error)]
        public void TraceErrorMsg(string contextID, string message)
        {
            if (IsToggledOff) return; 
            WriteEvent(3, contextID, message);
        }

        /// <summary>
        /// Because the level is Critical, this event reaches listeners enabled at any level, but
        /// only if the Warning keyword bit (64) is in their mask.
        /// </summary>
        [Event(4, Message = "Warning: {1}, ContextId: {0}", 
            Level = SeverityLevel.Critical, Keywords = Keywords.Warning)]
        public void TraceWarningMsg(string contextID, string message)
        {
            if (IsToggledOff) return; 
            WriteEvent(4, contextID, message);
        }
        
        /// <summary>
        /// Event ids are grouped by operation: 2x for GetIcaFile, 3x for LaunchIca, 4x for
        /// LaunchRade and 5x for LaunchSession.
        /// </summary>
        [Event(21, Message = "GetIcaFile succeeded. ContextId: {0}, Ticket: {1}",
           Level = SeverityLevel.Debug, Keywords =Keywords.Information)]
        public void GetIcaSuccess(string contextID,
            string ticket)
        {
            if (IsToggledOff) return;
            WriteEvent(21, contextID, ticket);
        }

        [Event(22, Message = "GetIcaFile failed. ContextId: {0}, Ticket: {1}, Result status: {2}",
           Level = SeverityLevel.Critical, Keywords = Keywords.Error)]
        public void GetIcaFailure(string contextID,
            string ticket,
            int status)
        {
            if (IsToggledOff) return;
            // This `(string, string, int)` call resolves to this class's own overload below, which
            // pins the strings instead of taking a generic path.
            WriteEvent(22, contextID, ticket, status);
        }

        [Event(23, Message = "GetIcaFile exception. ContextId: {0}, Ticket: {1}, Message: {2}",
           Level = SeverityLevel.Critical, Keywords = Keywords.Error)]
        public void GetIcaException(string contextID,
            string ticket,
            string message)
        {
            if (IsToggledOff)
                return;
            // Three strings match a base class overload.
            WriteEvent(23, contextID, ticket, message);
        }

        [Event(24, Message = "CreateDataStore failed. ContextId: {0}, Data length:- {1}, Status: {2}",
           Level = SeverityLevel.Critical, Keywords = Keywords.Error)]
        public void CreateDataStoreFailure(string contextID,
            int dataLength,
            int status)
        {
            if (IsToggledOff)
                return;
            // A string followed by two ints matches a base class overload, not one of the custom
            // ones here.
            WriteEvent(24, contextID, dataLength, status);
        }

        [Event(25, Message = "CreateDataStore via gateway: ContextId: {0}, Default address: {1}, Gateway: {2}",
           Level = SeverityLevel.Debug, Keywords = Keywords.Information)]
        public void CreateDataStoreViaGateway(string contextID,
            string defaultAddress,
            string gateway)
        {
            if (IsToggledOff)
                return;
            WriteEvent(25, contextID, defaultAddress, gateway);
        }

        [Event(31, Message = "LaunchIca failed with argument 'launchParams' missing or invalid. ContextId: {0}, Id: {1}",
           Level = SeverityLevel.Critical, Keywords = Keywords.Error)]
        public void LaunchIcaInvalidParameters(string contextID,
           string id)
        {
            if(IsToggledOff)
                return;
            WriteEvent(31, contextID, id);
        }

        [Event(32, Message = "LaunchIca failed while calling 'EnsureRequestWrapperConstructedForLaunch'. ContextId: {0}, Id: {1}",
           Level = SeverityLevel.Critical, Keywords = Keywords.Error)]
        public void LaunchIcaEnsureRequestWrapperConstructedForLaunchFailure(string contextID,
           string id)
        {
            if (IsToggledOff)
                return;
            WriteEvent(32, contextID, id);
        }

        [Event(33, Message = "LaunchIca failed with invalid scope. ContextId: {0}, Id: {1}, Scope: {2}",
           Level = SeverityLevel.Critical, Keywords = Keywords.Error)]
        public void LaunchIcaInvalidScope(string contextID,
            string id,
            string scope)
        {
            if (IsToggledOff)
                return;
            WriteEvent(33, contextID, id, scope);
        }

        [Event(34, Message = "LaunchIca failed parsing parameters. ContextId: {0}, Id: {1}",
           Level = SeverityLevel.Critical, Keywords = Keywords.Error)]
        public void LaunchIca_ParseLaunchParameters_Failed(string contextID,
            string id)
        {
            if (IsToggledOff)
                return;
            WriteEvent(34, contextID, id);
        }

        [Event(35, Message = "LaunchIca failed. ContextId: {0}, Id: {1}, LaunchBestResultStatus: {2}",
           Level = SeverityLevel.Critical, Keywords = Keywords.Error)]
        public void LaunchIcaBestResultFailure(string contextID,
           string id,
           int bestResult)
        {
            if (IsToggledOff)
                return;
            // This call goes through the custom `(string, string, int)` overload, like events 22,
            // 36 and 54.
            WriteEvent(35, contextID, id, bestResult);
        }

        [Event(36, Message = "LaunchIca failed while calling 'HandleFileFetchTicket'. ContextId: {0}, Id: {1}, CreateFileFetchTicket: {2}",
            Level = SeverityLevel.Critical, Keywords = Keywords.Error)]
        public void LaunchIcaFileFetchTicketFailure(string contextID,
            string id,
            int createFileFetchTicket)
        {
            if (IsToggledOff)
                return;
            WriteEvent(36, contextID, id, createFileFetchTicket);
        }

        [Event(37, Message = "LaunchIca succeeded. ContextId: {0}, Id: {1}",
            Level = SeverityLevel.Debug, Keywords = Keywords.Information)]
        public void LaunchIcaSuccess(string contextID,
            string id)
        {
            if (IsToggledOff)
                return;
            WriteEvent(37, contextID, id);
        }

        [Event(38,
            Message = "LaunchIca failed. ContextId: {0}, Id: {1}, ErrorKey: {2}, Exception: {3}",
            Level = SeverityLevel.Critical,
            Keywords = Keywords.Error)]
        public void LaunchIcaFailure(string contextID,
            string appId,
            string errorKey,
            string exceptionMessage)
        {
            if (IsToggledOff)
                return;
            // No overload in this class takes four strings, so this call is handled by a base
            // class overload.
            WriteEvent(38, contextID, appId, errorKey, exceptionMessage);
        }

        [Event(39,
            Message = "LaunchIca delayed. ContextId: {0}, Id: {1}, RetryKey: {2}, RetryReason: {3}, RetryHint: {4}",
            Level = SeverityLevel.Debug,
            Keywords = Keywords.Information)]
        public void LaunchIcaDelayed(string contextID,
            string appId,
            string retryKey,
            string retryReason,
            int retryHint)
        {
            if (IsToggledOff)
                return;
            // This is the only caller of the custom five-argument overload, whose parameter order
            // matches this method's signature.
            WriteEvent(39, contextID, appId, retryKey, retryReason, retryHint);
        }


        [Event(41, Message = "LaunchRade failed parsing parameters. ContextId: {0}, Id: {1}",
            Level = SeverityLevel.Critical, Keywords = Keywords.Error)]
        public void LaunchRade_ParseLaunchParameters_Failed(string contextID,
            string id)
        {
            if (IsToggledOff)
                return;
            WriteEvent(41, contextID, id);
        }

        [Event(42, Message = "LaunchRade failed while calling 'EnsureRequestWrapperConstructed'. ContextId: {0}, Id: {1}",
           Level = SeverityLevel.Critical, Keywords = Keywords.Error)]
        public void LaunchRadeEnsureRequestWrapperConstructedFailure(string contextID,
           string id)
        {
            if (IsToggledOff)
                return;
            WriteEvent(42, contextID, id);
        }

        [Event(43, Message = "LaunchRade failed. ContextId: {0}, Id: {1}, Reason: '{2}'",
           Level = SeverityLevel.Critical, Keywords = Keywords.Warning)]
        public void LaunchRadeFailedForId(string contextID,
           string id,
           string reason)
        {
            if (IsToggledOff)
                return;
            WriteEvent(43, contextID, id, reason);
        }


	    [Event(44, Message = "LaunchRade succeeded. ContextId: {0}, Id: {1}",
		    Level = SeverityLevel.Debug, Keywords = Keywords.Information)]
		public void LaunchRadeSuccess(string contextID,
            string id)
        {
            if (IsToggledOff)
                return;
            WriteEvent(44, contextID, id);
        }


	    [Event(51, Message = "LaunchSession failed while calling 'ParseLaunchParameters'. ContextId: {0}, SessionId: {1}",
		    Level = SeverityLevel.Critical, Keywords = Keywords.Error)]
		public void LaunchSessionInvalidParameters(string contextID,
            string sessionId)
        {
            if (IsToggledOff)
                return;
            WriteEvent(51, contextID, sessionId);
        }


	    [Event(52, Message = "LaunchSession failed while calling 'EnsureRequestWrapperConstructed'. ContextId: {0}, SessionId: {1}",
		    Level = SeverityLevel.Critical, Keywords = Keywords.Error)]
		public void LaunchSessionEnsureRequestWrapperConstructedFailure(string contextID,
            string sessionId)
        {
            if (IsToggledOff)
                return;
            WriteEvent(52, contextID, sessionId);
        }


	    [Event(53, Message = "LaunchSession failed with 'FarmUnavailableException': ContextId: {0}, SessionId: {1}",
		    Level = SeverityLevel.Critical, Keywords = Keywords.Error)]
		public void LaunchSessionFarmUnavailableException(string contextID,
            string sessionId)
        {
            if (IsToggledOff)
                return;
            WriteEvent(53, contextID, sessionId);
        }


	    [Event(54, Message = "LaunchSession failed  while calling 'HandleFileFetchTicket'. ContextId: {0}, SessionId: {1}, CreateFileFetchTicket: {2}",
		    Level = SeverityLevel.Critical, Keywords = Keywords.Error)]
		public void LaunchSessionFileFetchTicketFailure(string contextID,
            string sessionId,
            int createFileFetchTicket)
        {
            if (IsToggledOff)
                return;
            WriteEvent(54, contextID, sessionId, createFileFetchTicket);
        }


	    [Event(55, Message = "LaunchSession succeeded. ContextId: {0}, SessionId: {1}",
		    Level = SeverityLevel.Debug, Keywords = Keywords.Information)]
		public void LaunchSessionSuccess(string contextID,
            string sessionId)
        {
            if (IsToggledOff)
                return;
            WriteEvent(55, contextID, sessionId);
        }


	    [Event(56, Message = "LaunchSession failed. ContextId: {0}, ErrorKey: {1}",
		    Level = SeverityLevel.Critical, Keywords = Keywords.Error)]
		public void LaunchSessionFailed(string contextID,
            string errorKey)
        {
            if (IsToggledOff)
                return;
            WriteEvent(56, contextID, errorKey);
        }

	  

        /// <summary>
        /// `NonEvent` keeps EventSource from treating this helper as an event when it builds the
        /// provider's manifest from the class's methods.
        /// </summary>
        [NonEvent]
        protected unsafe void WriteEvent(int eventId,
                                         string arg1,
                                         string arg2,
                                         int arg3)
        {
            // When no listener is enabled, this check skips all pinning and descriptor building.
            if (IsEnabled())
            {
                // Null strings are replaced because a `fixed` pointer to null would be null, and
                // `arg1.Length` below would throw.
                if (arg1 == null) arg1 = "";
                if (arg2 == null) arg2 = "";

                // Pinning keeps the garbage collector from moving the strings while their
                // addresses are held in the descriptors.
                fixed (char* string1Bytes = arg1)
                fixed (char* string2Bytes = arg2)
                {
                    // The descriptor array lives on the stack and is valid only until this method
                    // returns, which is after `WriteEventCore` has consumed it.
                    var eventData = stackalloc EventData[3];
                    eventData->DataPointer = (IntPtr)string1Bytes;
                    // The size is in bytes: UTF-16 uses 2 bytes per char, plus one terminating
                    // null char. For example, "abc" gives 2 * (3 + 1) = 8 bytes.
                    eventData->Size = 2 * (arg1.Length + 1);
                    eventData[1].DataPointer = (IntPtr)string2Bytes;
                    eventData[1].Size = 2 * (arg2.Length + 1);
                    // This points at the parameter's own stack slot, which stays valid for the
                    // synchronous `WriteEventCore` call; 4 bytes is the size of an Int32.
                    eventData[2].DataPointer = (IntPtr)(&arg3);
                    eventData[2].Size = 4;

                    // Descriptors must appear in the same order and with the same types as the
                    // event method's parameters, since listeners decode the payload against that
                    // signature.
                    WriteEventCore(eventId, 3, eventData);
                }
            }
        }

        /// <summary>
        /// Like the three-argument helper, but for two extra strings ahead of the int; it serves
        /// event 39.
        /// </summary>
        [NonEvent]
        protected unsafe void WriteEvent(int eventId,
                                         string arg1,
                                         string arg2,
                                         string arg3,
                                         string arg4,
                                         int arg5)
        {
            if (IsEnabled())
            {
                // As above, each null string becomes empty so that its pointer and `Length` are
                // both usable.
                if (arg1 == null) arg1 = "";
                if (arg2 == null) arg2 = "";
                if (arg3 == null) arg3 = "";
                if (arg4 == null) arg4 = "";

                fixed (char* string1Bytes = arg1)
                fixed (char* string2Bytes = arg2)
                fixed (char* string3Bytes = arg3)
                fixed (char* string4Bytes = arg4)
                {
                    // The five descriptors follow the argument order: four null-terminated
                    // strings, then the 4-byte int.
                    var eventData = stackalloc EventData[5];
                    eventData->DataPointer = (IntPtr)string1Bytes;
                    eventData->Size = 2 * (arg1.Length + 1);
                    eventData[1].DataPointer = (IntPtr)string2Bytes;
                    eventData[1].Size = 2 * (arg2.Length + 1);
                    eventData[2].DataPointer = (IntPtr)string3Bytes;
                    eventData[2].Size = 2 * (arg3.Length + 1);
                    eventData[3].DataPointer = (IntPtr)string4Bytes;
                    eventData[3].Size = 2 * (arg4.Length + 1);
                    eventData[4].DataPointer = (IntPtr)(&arg5);
                    eventData[4].Size = 4;

                    // The count passed here must equal the number of filled descriptors; a
                    // mismatch would make listeners read a wrong payload.
                    WriteEventCore(eventId, 5, eventData);
                }
            }
        }
    }
}
