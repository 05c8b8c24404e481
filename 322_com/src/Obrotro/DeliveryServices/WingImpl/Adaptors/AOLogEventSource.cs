/*
 * Writes structured trace events through a single EventSource instance, Tracer. The events cover
 * method entry, errors, information messages, and request and response exchanges with a server
 * whose address is labelled XmlServer. Callers use the public [NonEvent] wrappers, and every
 * wrapper returns at once when the static IsToggledOff flag is set. Otherwise a wrapper flattens
 * arrays, dictionaries and bools into strings, puts the current context id first and calls the
 * private [Event] method of the same name. That method passes its parameters in declaration order
 * to a WriteEvent overload, and the typed overloads at the end pin the strings and hand raw
 * descriptors to WriteEventCore.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Web.Helpers;
using System.Diagnostics.Tracing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.WingImpl.Adaptors
{
    /// <summary>
    /// Instance of Always On Log Framework based on EventSource class. 
    /// </summary>
    [EventSource(Name = "Obrotro-StoreFront-Wing-AOLog", Guid = "9579D8F8-BEB4-46AA-AC55-4B36E3B0BD71")]
    public class AOLogEventSource : EventSource
    {
        // Define a singleton instance to enable event logging.  
        public static readonly AOLogEventSource Tracer = new AOLogEventSource();

        /// <summary>
        /// Gives local names to EventLevel values; they are const so they can appear as Event
        /// attribute arguments, which must be compile-time constants.
        /// </summary>
        private class SeverityLevel
        {
            public const EventLevel Critical = EventLevel.Critical;
            public const EventLevel Important = EventLevel.Warning;
            /// <summary>
            /// Verbose is the most detailed level, so events tagged Debug reach a listener only
            /// when it is enabled at Verbose level.
            /// </summary>
            public const EventLevel Debug = EventLevel.Verbose;
        }

        /// <summary>
        /// Categories that events can be categorized by.
        /// </summary>
        public class Keywords
        {
            /// <summary>
            /// Each keyword is a distinct single bit, so a listener chooses categories with a
            /// bitmask; for example, enabling mask 257 (1 + 256) selects Error and StartEnd events
            /// but not Information or Warning ones.
            /// </summary>
            public const EventKeywords Error = (EventKeywords)1;
            public const EventKeywords Information = (EventKeywords)2;            
            public const EventKeywords Warning = (EventKeywords)64;        
            public const EventKeywords StartEnd = (EventKeywords)256;
        }

        /// <summary>
        /// Flag that can be used to pause tracing or turn it back on. 
        /// </summary>
        public static bool IsToggledOff { get; set; }        

        /// <summary>
        /// [NonEvent] stops EventSource from treating this public overload as an event, so its
        /// signature can differ from the event method it forwards to.
        /// </summary>
        [NonEvent]
        public void EntryTrace(string methodName)
        {
            // Checked before the context id lookup, so switching tracing off skips all work in the
            // wrapper, including that lookup and any string building.
            if (IsToggledOff) return;

            // The context id is always the first argument, which is why every Message template
            // below uses {0} for ContextId.
            EntryTrace(HttpContextBaseUtilities.Current.GetContextID(), methodName);
        }

        /// <summary>
        /// The id in the attribute must equal the id passed to WriteEvent, and the parameter order
        /// defines the payload layout; Message placeholders index the parameters, so {1} is
        /// methodName and {0} is contextId.
        /// </summary>
        [Event(1, Level = SeverityLevel.Debug, Keywords = Keywords.StartEnd, Message = "{1} Entry, ContextId: {0}")]
        private void EntryTrace(string contextId, string methodName)
        {
            // Two string arguments bind to the base EventSource WriteEvent(int, string, string)
            // overload, since no local overload has that shape.
            WriteEvent(1, contextId, methodName);
        }

        [NonEvent]
        public void TraceErrorMsg(string message)
        {
            if (IsToggledOff) return;

            TraceErrorMsg(HttpContextBaseUtilities.Current.GetContextID(), message);
        }

        /// <summary>
        /// Tagged with the Error keyword, so a listener must include bit 1 in its keyword mask to
        /// receive these messages.
        /// </summary>
        [Event(3, Level = SeverityLevel.Critical, Keywords = Keywords.Error, Message = "Error: {1}, ContextId: {0}")]
        private void TraceErrorMsg(string contextId, string message)
        {
            WriteEvent(3, contextId, message);
        }

        [NonEvent]
        public void TraceInfo(string message)
        {
            if (IsToggledOff) return;

            TraceInfo(HttpContextBaseUtilities.Current.GetContextID(), message);
        }

        /// <summary>
        /// Critical is the most severe level and passes any listener's level filter, so this event
        /// and the request and response events below are selected by keyword alone.
        /// </summary>
        [Event(4, Level = SeverityLevel.Critical, Keywords = Keywords.Information, Message = "{1}. ContextId: {0}")]
        private void TraceInfo(string contextId, string message)
        {
            WriteEvent(4, contextId, message);
        }

        [NonEvent]
        public void AppDataRequest(string[] appNames, string[] desiredAttributes, string[] clientTypes, string serverAddr)
        {
            if (IsToggledOff) return;
            // Besides the toggle, this wrapper returns before any string joining unless a listener
            // has enabled Critical level with the Error keyword.
            if (!IsEnabled( EventLevel.Critical, Keywords.Error)) return;

            // Null arrays become empty strings; app names go through LimitAppNames so at most
            // MaximumAppNameCount names are written, while attributes and client types are joined
            // in full with ", ".
            var appString = appNames == null ? string.Empty : LimitAppNames(appNames);
            var attrString = desiredAttributes == null ? string.Empty : string.Join(", ", desiredAttributes);
            var clientTypesString = clientTypes == null ? string.Empty : string.Join(", ", clientTypes);
            
            AppDataRequest(HttpContextBaseUtilities.Current.GetContextID(), appString, attrString, clientTypesString, serverAddr);
        }

        [Event(5, Level = SeverityLevel.Critical, Keywords = Keywords.Information, Message = "AppData request. ContextId: {0}, AppNames: {1}, Attrs: {2}, ClientTypes: {3}, XmlServer: {4}")]
        private void AppDataRequest(string contextId, string appNames, string desiredAttributes, string clientTypes, string serverAddr)
        {
            // Five string arguments bind to the five-string overload in General Utility, which
            // turns any null, such as a null serverAddr, into an empty string before writing.
            WriteEvent(5, contextId, appNames, desiredAttributes, clientTypes, serverAddr);
        }

        [NonEvent]
        public void DisconnectRequest(string deviceId, string ticketTags)
        {
            if (IsToggledOff) return;

            DisconnectRequest(HttpContextBaseUtilities.Current.GetContextID(), deviceId, ticketTags);
        }

        [Event(6, Level = SeverityLevel.Critical, Keywords = Keywords.Information, Message = "Disconnect request. ContextId: {0}, DeviceId: {1}, TicketTags: {2}")]
        private void DisconnectRequest(string contextId, string deviceId, string ticketTags)
        {
            // Three strings bind to the base EventSource WriteEvent(int, string, string, string)
            // overload rather than to one declared in this class.
            WriteEvent(6, contextId, deviceId, ticketTags);
        }

        [NonEvent]
        public void ReconnectRequest(string deviceId, string clientTypes, string[] sessionTypes, string serverAddr)
        {
            if (IsToggledOff) return;

            // Only sessionTypes arrives as an array; clientTypes is already a single string and is
            // passed through as given.
            var sessionTypeString = sessionTypes == null ? string.Empty : string.Join(", ", sessionTypes);
            
            ReconnectRequest(HttpContextBaseUtilities.Current.GetContextID(), deviceId, clientTypes, sessionTypeString, serverAddr);
        }

        [Event(7, Level = SeverityLevel.Critical, Keywords = Keywords.Information, Message = "Reconnect request. ContextId: {0}, DeviceId: {1}, ClientTypes: {2}, SessionTypes: {3}, XmlServer: {4}")]
        private void ReconnectRequest(string contextId, string deviceID, string clientTypes, string sessionTypes, string serverAddr)
        {            
            // Five strings, so this uses the five-string pinning overload defined in General
            // Utility.
            WriteEvent(7, contextId, deviceID, clientTypes, sessionTypes, serverAddr);
        }

        [NonEvent]
        public void AddressRequest(string serverAddr, string appName, string retryKey)
        {
            if (IsToggledOff) return;

            AddressRequest(HttpContextBaseUtilities.Current.GetContextID(), serverAddr, appName, retryKey);
        }

        [Event(8, Level = SeverityLevel.Critical, Keywords = Keywords.Information, Message = "Address request. ContextId: {0}, XmlServer: {1}, AppName: {2}, RetryKey: {3}")]
        private void AddressRequest(string contextId, string serverAddr, string appName, string retryKey)
        {
            // Four string arguments bind to the four-string overload in General Utility, which
            // marshals them without boxing.
            WriteEvent(8, contextId, serverAddr, appName, retryKey);
        }

        [NonEvent]
        public void AppDataResponse(string[] appNames, int badAppsCount, string serverAddr)
        {
            if (IsToggledOff) return;

            // LimitAppNames reads appNames.Length directly, so appNames must be non-null here;
            // AppDataRequest tests for null before calling it, this wrapper does not.
            AppDataResponse(HttpContextBaseUtilities.Current.GetContextID(), LimitAppNames(appNames), serverAddr, badAppsCount);
        }

        /// <summary>
        /// Joins names with ", " and caps the list at MaximumAppNameCount; with 25 names the first
        /// 20 are written followed by " [plus 5 others]", with exactly 20 all are written with no
        /// suffix, and an empty array gives an empty string.
        /// </summary>
        private string LimitAppNames(string[] appNames)
        {

            if (appNames.Length > MaximumAppNameCount)
            {
                // Take keeps the first MaximumAppNameCount names in array order, and the suffix
                // reports how many were dropped.
                return string.Join(", ", appNames.Take(MaximumAppNameCount)) + string.Format(AppNameLimitPostfixFormat, appNames.Length - MaximumAppNameCount);
            }
            else
            {
                return string.Join(", ", appNames);
            }
        }

        /// <summary>
        /// The int is the last parameter so the call matches WriteEvent(int, string, string,
        /// string, int); placeholders follow parameter positions, which is why BadAppCount is {3}
        /// and XmlServer {2} though the text lists them the other way round.
        /// </summary>
        [Event(9, Level = SeverityLevel.Critical, Keywords = Keywords.Information, Message = "AppData response. ContextId: {0}, AppNames: {1}, BadAppCount: {3}, XmlServer: {2}")]
        private void AppDataResponse(string contextId, string appNames, string serverAddr, int badAppsCount)
        {
            WriteEvent(9, contextId, appNames, serverAddr, badAppsCount);
        }		
        
        [NonEvent]
        public void AddressRetryResponse(string retryReason, string retryKey, int retryDelayHint, string serverAddr)
        {
            if (IsToggledOff) return;

            // retryDelayHint is passed after serverAddr so that the trailing int lines up with the
            // WriteEvent(int, string, string, string, string, int) overload.
            AddressRetryResponse(HttpContextBaseUtilities.Current.GetContextID(), retryReason, retryKey, serverAddr, retryDelayHint);    
        }

        /// <summary>
        /// Placeholders index the reordered parameters: DelayHint is {4} and XmlServer is {3}.
        /// </summary>
        [Event(10, Level = SeverityLevel.Critical, Keywords = Keywords.Information, Message = "Address response, retry required. ContextId: {0}, Reason: {1}, Key: {2}, DelayHint: {4}, XmlServer: {3}")]
        private void AddressRetryResponse(string contextId, string retryReason, string retryKey, string serverAddr, int retryDelayHint)
        {
            WriteEvent(10, contextId, retryReason, retryKey, serverAddr, retryDelayHint);
        }

        [NonEvent]
        public void AddressResponse(string hostServer, string sessionSharingKey, string zoneName, string ticketTag, string launchReference, string serverAddr)
        {
            if (IsToggledOff) return;

            // Seven strings counting the context id, which binds to the seven-string overload in
            // General Utility.
            AddressResponse(HttpContextBaseUtilities.Current.GetContextID(), hostServer, sessionSharingKey, zoneName, ticketTag, launchReference, serverAddr);
        }

        [Event(11, Level = SeverityLevel.Critical, Keywords = Keywords.Information, Message = "Address response. ContextId: {0}, HostServer: {1}, SessionKey: {2}, ZoneName: {3}, TicketTag: {4}, LaunchRef: {5}, XmlServer: {6}")]
        private void AddressResponse(string contextId, string hostServer, string sessionSharingKey, string zoneName, string ticketTag, string launchReference, string serverAddr)
        {
            WriteEvent(11, contextId, hostServer, sessionSharingKey, zoneName, ticketTag, launchReference, serverAddr);
        }

        [NonEvent]
        public void ReconnectResponse(string[] appNamesList, string serverAddr, bool partialFailure)
        {
            if (IsToggledOff) return;

            // The bool is converted with ToString, giving "True" or "False", so the payload stays
            // all strings and fits the four-string overload; appNamesList must be non-null because
            // LimitAppNames reads its Length.
            ReconnectResponse(HttpContextBaseUtilities.Current.GetContextID(), LimitAppNames(appNamesList), serverAddr, partialFailure.ToString());
        }

        /// <summary>
        /// Placeholders index parameters, so PartialFailure is {3} and XmlServer is {2}.
        /// </summary>
        [Event(12, Level = SeverityLevel.Critical, Keywords = Keywords.Information, Message = "Reconnect response. ContextId: {0}, AppNames: {1}, PartialFailure: {3}, XmlServer: {2}")]
        private void ReconnectResponse(string contextId, string appNames, string serverAddr, string partialFailure)
        {
            WriteEvent(12, contextId, appNames, serverAddr, partialFailure);
        }

        [NonEvent]
        public void DisconnectResponse(string serverAddr)
        {
            if (IsToggledOff) return;

            DisconnectResponse(HttpContextBaseUtilities.Current.GetContextID(), serverAddr);
        }

        [Event(13, Level = SeverityLevel.Critical, Keywords = Keywords.Information, Message = "Disconnect response. ContextId: {0}, XmlServer: {1}")]
        private void DisconnectResponse(string contextId, string serverAddr)
        {
            // Two strings bind to the base EventSource overload, like EntryTrace.
            WriteEvent(13, contextId, serverAddr);
        }

        [NonEvent]
        public void TicketRequest(string ticketTag, string launchRef, string serverAddr)
        {
            if (IsToggledOff) return;

            TicketRequest(HttpContextBaseUtilities.Current.GetContextID(), ticketTag, launchRef, serverAddr);
        }

        [Event(14, Level = SeverityLevel.Critical, Keywords = Keywords.Information, Message = "Ticket request. ContextId: {0}, TicketTag: {1}, LaunchRef: {2}, XmlServer: {3}")]
        private void TicketRequest(string contextId, string ticketTag, string launchRef, string serverAddr)
        {
            // Four strings bind to the four-string overload in General Utility.
            WriteEvent(14, contextId, ticketTag, launchRef, serverAddr);
        }
		
        [NonEvent]
        public void TicketResponse(string serverAddr)
        {
            if (IsToggledOff) return;

            TicketResponse(HttpContextBaseUtilities.Current.GetContextID(), serverAddr);
        }

        [Event(15, Level = SeverityLevel.Critical, Keywords = Keywords.Information, Message = "Ticket response. ContextId: {0}, XmlServer: {1}")]
        private void TicketResponse(string contextId, string serverAddr)
        {
            // Same two-string shape as DisconnectResponse, sent under its own event id.
            WriteEvent(15, contextId, serverAddr);
        }

        [NonEvent]
        public void StaTicketRequest(string[] ticketTypesList, string[] authorityIdTypesList, string data, string xData, Dictionary<string, string> values, string serverAddr)
        {
            if (IsToggledOff) return;           
         
            // The two type lists are joined without a null test, and string.Join throws
            // ArgumentNullException for a null array, so callers must pass arrays, which may be
            // empty.
            var ticketTypes         = string.Join(", ", ticketTypesList);
            var authorityIdTypes    = string.Join(", ", authorityIdTypesList);
            // Each dictionary entry is rendered as key=value and the entries are joined with ", "
            // in enumeration order, e.g. entries a:1 and b:2 give "a=1, b=2"; a null dictionary
            // gives an empty string.
            var valuesString        = values == null ? string.Empty : string.Join(", ", values.Select(kp => string.Format("{0}={1}", kp.Key, kp.Value)).ToArray());

            StaTicketRequest(HttpContextBaseUtilities.Current.GetContextID(), ticketTypes, authorityIdTypes, data, xData, valuesString, serverAddr);
        }

        [Event(16, Level = SeverityLevel.Critical, Keywords = Keywords.Information, Message = "STA Ticket request. ContextId: {0}, TicketTypes: {1}, AuthorityIdTypes: {2}, Data: {3}, XData: {4}, Values: {5}, XmlServer: {6}")]
        private void StaTicketRequest(string contextId, string ticketTypes, string authorityIdTypes, string data, string xData, string values, string serverAddr)
        {
            // Seven strings, written through the seven-string overload in General Utility.
            WriteEvent(16, contextId, ticketTypes, authorityIdTypes, data, xData, values, serverAddr);
        }

        [NonEvent]
        public void StaTicketResponse(string ticket, string ticketType, string ticketVersion, string authorityId, string authorityType, string serverAddr)
        {
            if (IsToggledOff) return;
            
            StaTicketResponse(HttpContextBaseUtilities.Current.GetContextID(), ticket, ticketType, ticketVersion, authorityId, authorityType, serverAddr);
        }

        [Event(17, Level = SeverityLevel.Critical, Keywords = Keywords.Information, Message = "STA Ticket response. ContextId: {0}, Ticket: {1}, TicketType: {2} TicketVersion: {3}, AuthorityId: {4}, AuthorityType: {5}, XmlServer: {6}")]
        private void StaTicketResponse(string contextId, string ticket, string ticketType, string ticketVersion, string authorityId, string authorityType, string serverAddr)
        {
            // Seven strings, written through the seven-string overload, the same as
            // StaTicketRequest.
            WriteEvent(17, contextId, ticket, ticketType, ticketVersion, authorityId, authorityType, serverAddr);
        }

        #region General Utility


        /// <summary>
        /// Feature Toggle Name for Always ON Tracing in Wing
        /// </summary>
        public const string FeatureToggleName = "Obrotro.DeliveryServices.WingImpl.AlwaysOnTracing";

        /// <summary>
        /// Maximum number of application names written to a list
        /// </summary>
        public const int MaximumAppNameCount = 20;

        /// <summary>
        /// Limited application name postfix format
        /// </summary>
        public const string AppNameLimitPostfixFormat = " [plus {0} others]";


        /// <summary>
        /// Writes an event with string payloads directly through WriteEventCore, treating null strings as empty.
        /// </summary>
        [NonEvent]
        protected unsafe void WriteEvent(int eventId, string arg1, string arg2, string arg3, string arg4)
        {
            // IsEnabled() with no arguments is true when any listener has enabled this source;
            // when it is false nothing is pinned, allocated or written.
            if (this.IsEnabled())
            {
                // Nulls become "" because a fixed statement over a null string yields a null
                // pointer and reading Length would throw; after this every argument has a real
                // buffer.
                if (arg1 == null)
                    arg1 = "";
                if (arg2 == null)
                    arg2 = "";
                if (arg3 == null)
                    arg3 = "";
                if (arg4 == null)
                    arg4 = "";
                var str1 = arg1;
                // fixed pins each string so the garbage collector cannot move it while
                // WriteEventCore reads through the raw pointer; the blocks are nested so all four
                // stay pinned until that call returns.
                fixed (char* chPtr1 = str1)
                {
                    var str2 = arg2;
                    fixed (char* chPtr2 = str2)
                    {
                        var str3 = arg3;
                        fixed (char* chPtr3 = str3)
                        {
                            var str4 = arg4;
                            fixed (char* chPtr4 = str4)
                            {
                                // The descriptor array lives on the stack, so no managed
                                // allocation happens per event; it remains valid until the method
                                // returns, which is after WriteEventCore.
                                EventSource.EventData* eventDataPtr = stackalloc EventSource.EventData[4];
                                eventDataPtr->DataPointer = (IntPtr)((void*)chPtr1);
                                // Size is in bytes: each UTF-16 char is 2 bytes and the +1
                                // includes the null char stored after the string data, so "abc"
                                // gives (3 + 1) * 2 = 8 and an empty string gives 2.
                                eventDataPtr->Size = (arg1.Length + 1) * 2;
                                // Advances to the next descriptor; descriptors must be filled in
                                // the same order as the event method's parameters, or payload
                                // fields would be attached to the wrong names.
                                ++eventDataPtr;
                                eventDataPtr->DataPointer = (IntPtr)((void*)chPtr2);
                                eventDataPtr->Size = (arg2.Length + 1) * 2;
                                ++eventDataPtr;
                                eventDataPtr->DataPointer = (IntPtr)((void*)chPtr3);
                                eventDataPtr->Size = (arg3.Length + 1) * 2;
                                ++eventDataPtr;
                                eventDataPtr->DataPointer = (IntPtr)((void*)chPtr4);
                                eventDataPtr->Size = (arg4.Length + 1) * 2;
                                // After three increments the pointer sits on the fourth
                                // descriptor, so subtracting 3 brings it back to the first; the
                                // count 4 must equal the stackalloc size.
                                WriteEventCore(eventId, 4, eventDataPtr - 3);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Five-string version of the same pinning scheme; AppDataRequest and ReconnectRequest
        /// reach it from their event methods.
        /// </summary>
        [NonEvent]
        protected unsafe void WriteEvent(int eventId, string arg1, string arg2, string arg3, string arg4, string arg5)
        {
            if (this.IsEnabled())
            {
                if (arg1 == null)
                    arg1 = "";
                if (arg2 == null)
                    arg2 = "";
                if (arg3 == null)
                    arg3 = "";
                if (arg4 == null)
                    arg4 = "";
                if (arg5 == null)
                    arg5 = "";
                var str1 = arg1;
                fixed (char* chPtr1 = str1)
                {
                    var str2 = arg2;
                    fixed (char* chPtr2 = str2)
                    {
                        var str3 = arg3;
                        fixed (char* chPtr3 = str3)
                        {
                            var str4 = arg4;
                            fixed (char* chPtr4 = str4)
                            {
                                var str5 = arg5;
                                fixed (char* chPtr5 = str5)
                                {
                                    // Five descriptors, one per string, filled in parameter order
                                    // with sizes counted in bytes including the null char.
                                    EventSource.EventData* eventDataPtr = stackalloc EventSource.EventData[5];
                                    eventDataPtr->DataPointer = (IntPtr)((void*)chPtr1);
                                    eventDataPtr->Size = (arg1.Length + 1) * 2;
                                    ++eventDataPtr;
                                    eventDataPtr->DataPointer = (IntPtr)((void*)chPtr2);
                                    eventDataPtr->Size = (arg2.Length + 1) * 2;
                                    ++eventDataPtr;
                                    eventDataPtr->DataPointer = (IntPtr)((void*)chPtr3);
                                    eventDataPtr->Size = (arg3.Length + 1) * 2;
                                    ++eventDataPtr;
                                    eventDataPtr->DataPointer = (IntPtr)((void*)chPtr4);
                                    eventDataPtr->Size = (arg4.Length + 1) * 2;
                                    ++eventDataPtr;
                                    eventDataPtr->DataPointer = (IntPtr)((void*)chPtr5);
                                    eventDataPtr->Size = (arg5.Length + 1) * 2;
                                    // Four increments leave the pointer on the fifth descriptor;
                                    // subtracting 4 returns it to the first one, matching the
                                    // count of 5.
                                    WriteEventCore(eventId, 5, eventDataPtr - 4);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Six-string version of the same scheme: each string is null-replaced, pinned and
        /// described by pointer and byte size.
        /// </summary>
        [NonEvent]
        protected unsafe void WriteEvent(int eventId, string arg1, string arg2, string arg3, string arg4, string arg5, string arg6)
        {
            if (this.IsEnabled())
            {
                if (arg1 == null)
                    arg1 = "";
                if (arg2 == null)
                    arg2 = "";
                if (arg3 == null)
                    arg3 = "";
                if (arg4 == null)
                    arg4 = "";
                if (arg5 == null)
                    arg5 = "";
                if (arg6 == null)
                    arg6 = "";
                var str1 = arg1;
                fixed (char* chPtr1 = str1)
                {
                    var str2 = arg2;
                    fixed (char* chPtr2 = str2)
                    {
                        var str3 = arg3;
                        fixed (char* chPtr3 = str3)
                        {
                            var str4 = arg4;
                            fixed (char* chPtr4 = str4)
                            {
                                var str5 = arg5;
                                fixed (char* chPtr5 = str5)
                                {
                                    var str6 = arg6;
                                    fixed (char* chPtr6 = str6)
                                    {
                                        EventSource.EventData* eventDataPtr = stackalloc EventSource.EventData[6];
                                        eventDataPtr->DataPointer = (IntPtr)((void*)chPtr1);
                                        eventDataPtr->Size = (arg1.Length + 1) * 2;
                                        ++eventDataPtr;
                                        eventDataPtr->DataPointer = (IntPtr)((void*)chPtr2);
                                        eventDataPtr->Size = (arg2.Length + 1) * 2;
                                        ++eventDataPtr;
                                        eventDataPtr->DataPointer = (IntPtr)((void*)chPtr3);
                                        eventDataPtr->Size = (arg3.Length + 1) * 2;
                                        ++eventDataPtr;
                                        eventDataPtr->DataPointer = (IntPtr)((void*)chPtr4);
                                        eventDataPtr->Size = (arg4.Length + 1) * 2;
                                        ++eventDataPtr;
                                        eventDataPtr->DataPointer = (IntPtr)((void*)chPtr5);
                                        eventDataPtr->Size = (arg5.Length + 1) * 2;
                                        ++eventDataPtr;
                                        eventDataPtr->DataPointer = (IntPtr)((void*)chPtr6);
                                        eventDataPtr->Size = (arg6.Length + 1) * 2;
                                        // Five increments were made, so subtracting 5 points back
                                        // at the first of the six descriptors.
                                        WriteEventCore(eventId, 6, eventDataPtr - 5);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Seven-string version, reached from AddressResponse, StaTicketRequest and
        /// StaTicketResponse.
        /// </summary>
        [NonEvent]
        protected unsafe void WriteEvent(int eventId, string arg1, string arg2, string arg3, string arg4, string arg5, string arg6, string arg7)
        {
            if (this.IsEnabled())
            {
                if (arg1 == null)
                    arg1 = "";
                if (arg2 == null)
                    arg2 = "";
                if (arg3 == null)
                    arg3 = "";
                if (arg4 == null)
                    arg4 = "";
                if (arg5 == null)
                    arg5 = "";
                if (arg6 == null)
                    arg6 = "";
                if (arg7 == null)
                    arg7 = "";
                var str1 = arg1;
                fixed (char* chPtr1 = str1)
                {
                    var str2 = arg2;
                    fixed (char* chPtr2 = str2)
                    {
                        var str3 = arg3;
                        fixed (char* chPtr3 = str3)
                        {
                            var str4 = arg4;
                            fixed (char* chPtr4 = str4)
                            {
                                var str5 = arg5;
                                fixed (char* chPtr5 = str5)
                                {
                                    var str6 = arg6;
                                    fixed (char* chPtr6 = str6)
                                    {
                                        var str7 = arg7;
                                        fixed (char* chPtr7 = str7)
                                        {
                                            // Seven descriptors, matching the seven nested fixed
                                            // blocks and the count passed to WriteEventCore.
                                            EventSource.EventData* eventDataPtr = stackalloc EventSource.EventData[7];
                                            eventDataPtr->DataPointer = (IntPtr)((void*)chPtr1);
                                            eventDataPtr->Size = (arg1.Length + 1) * 2;
                                            ++eventDataPtr;
                                            eventDataPtr->DataPointer = (IntPtr)((void*)chPtr2);
                                            eventDataPtr->Size = (arg2.Length + 1) * 2;
                                            ++eventDataPtr;
                                            eventDataPtr->DataPointer = (IntPtr)((void*)chPtr3);
                                            eventDataPtr->Size = (arg3.Length + 1) * 2;
                                            ++eventDataPtr;
                                            eventDataPtr->DataPointer = (IntPtr)((void*)chPtr4);
                                            eventDataPtr->Size = (arg4.Length + 1) * 2;
                                            ++eventDataPtr;
                                            eventDataPtr->DataPointer = (IntPtr)((void*)chPtr5);
                                            eventDataPtr->Size = (arg5.Length + 1) * 2;
                                            ++eventDataPtr;
                                            eventDataPtr->DataPointer = (IntPtr)((void*)chPtr6);
                                            eventDataPtr->Size = (arg6.Length + 1) * 2;
                                            ++eventDataPtr;
                                            eventDataPtr->DataPointer = (IntPtr)((void*)chPtr7);
                                            eventDataPtr->Size = (arg7.Length + 1) * 2;
                                            // Six increments were made, so subtracting 6 returns
                                            // to the first descriptor before writing seven fields.
                                            WriteEventCore(eventId, 7, eventDataPtr - 6);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mixed form: the strings are pinned as above, while the int needs no pinning because it
        /// is a by-value parameter on the stack, so its address can be passed directly.
        /// </summary>
        [NonEvent]
        protected unsafe void WriteEvent(int eventId, string arg1, string arg2, int arg3)
        {
            if (this.IsEnabled())
            {
                if (arg1 == null)
                    arg1 = "";
                if (arg2 == null)
                    arg2 = "";
                var str1 = arg1;
                fixed (char* chPtr1 = str1)
                {
                    var str2 = arg2;
                    fixed (char* chPtr2 = str2)
                    {
                        EventSource.EventData* eventDataPtr = stackalloc EventSource.EventData[3];
                        eventDataPtr->DataPointer = (IntPtr)((void*)chPtr1);
                        eventDataPtr->Size = (arg1.Length + 1) * 2;
                        ++eventDataPtr;
                        eventDataPtr->DataPointer = (IntPtr)((void*)chPtr2);
                        eventDataPtr->Size = (arg2.Length + 1) * 2;
                        ++eventDataPtr;
                        eventDataPtr->DataPointer = (IntPtr)((void*)&arg3);
                        // An Int32 is 4 bytes wide and has no terminator, so its size is fixed
                        // rather than derived from a length.
                        eventDataPtr->Size = 4;
                        WriteEventCore(eventId, 3, eventDataPtr - 2);
                    }
                }
            }
        }

        /// <summary>
        /// Three strings then an int; AppDataResponse reaches this shape with contextId, appNames,
        /// serverAddr and badAppsCount.
        /// </summary>
        [NonEvent]
        protected unsafe void WriteEvent(int eventId, string arg1, string arg2, string arg3, int arg4)
        {
            if (this.IsEnabled())
            {
                if (arg1 == null)
                    arg1 = "";
                if (arg2 == null)
                    arg2 = "";
                if (arg3 == null)
                    arg3 = "";
                var str1 = arg1;
                fixed (char* chPtr1 = str1)
                {
                    var str2 = arg2;
                    fixed (char* chPtr2 = str2)
                    {
                        var str3 = arg3;
                        fixed (char* chPtr3 = str3)
                        {
                            EventSource.EventData* eventDataPtr = stackalloc EventSource.EventData[4];
                            eventDataPtr->DataPointer = (IntPtr)((void*)chPtr1);
                            eventDataPtr->Size = (arg1.Length + 1) * 2;
                            ++eventDataPtr;
                            eventDataPtr->DataPointer = (IntPtr)((void*)chPtr2);
                            eventDataPtr->Size = (arg2.Length + 1) * 2;
                            ++eventDataPtr;
                            eventDataPtr->DataPointer = (IntPtr)((void*)chPtr3);
                            eventDataPtr->Size = (arg3.Length + 1) * 2;
                            ++eventDataPtr;
                            eventDataPtr->DataPointer = (IntPtr)((void*)&arg4);
                            // The int's address stays valid until WriteEventCore returns, because
                            // the parameter lives for the whole method call.
                            eventDataPtr->Size = 4;
                            WriteEventCore(eventId, 4, eventDataPtr - 3);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Four strings then an int; AddressRetryResponse reaches this shape with retryDelayHint
        /// last.
        /// </summary>
        [NonEvent]
        protected unsafe void WriteEvent(int eventId, string arg1, string arg2, string arg3, string arg4, int arg5)
        {
            if (this.IsEnabled())
            {
                if (arg1 == null)
                    arg1 = "";
                if (arg2 == null)
                    arg2 = "";
                if (arg3 == null)
                    arg3 = "";
                if (arg4 == null)
                    arg4 = "";
                var str1 = arg1;
                fixed (char* chPtr1 = str1)
                {
                    var str2 = arg2;
                    fixed (char* chPtr2 = str2)
                    {
                        var str3 = arg3;
                        fixed (char* chPtr3 = str3)
                        {
                            var str4 = arg4;
                            fixed (char* chPtr4 = str4)
                            {
                                EventSource.EventData* eventDataPtr = stackalloc EventSource.EventData[5];
                                eventDataPtr->DataPointer = (IntPtr)((void*)chPtr1);
                                eventDataPtr->Size = (arg1.Length + 1) * 2;
                                ++eventDataPtr;
                                eventDataPtr->DataPointer = (IntPtr)((void*)chPtr2);
                                eventDataPtr->Size = (arg2.Length + 1) * 2;
                                ++eventDataPtr;
                                eventDataPtr->DataPointer = (IntPtr)((void*)chPtr3);
                                eventDataPtr->Size = (arg3.Length + 1) * 2;
                                ++eventDataPtr;
                                eventDataPtr->DataPointer = (IntPtr)((void*)chPtr4);
                                eventDataPtr->Size = (arg4.Length + 1) * 2;
                                ++eventDataPtr;
                                eventDataPtr->DataPointer = (IntPtr)((void*)&arg5);
                                eventDataPtr->Size = 4;
                                // Four increments were made, so subtracting 4 points back at the
                                // first of the five descriptors.
                                WriteEventCore(eventId, 5, eventDataPtr - 4);
                            }
                        }
                    }
                }
            }
        }
        #endregion General Utility
    }
}
