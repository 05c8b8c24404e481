/*
 * Writes the service's entries to the local Application event log under one event source. Each
 * Raise method fixes the entry type and message id for one kind of event: warnings for listener
 * exits, errors for failures, and information for uploads, writes and requests. It passes its text
 * argument to WriteLog, which substitutes it into the message registered for that id.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;

namespace Telemetry
{
    public class EventLogger
    {
        /// <summary>
        /// The constants used here are compile-time values, so declaring them after this static
        /// field still gives the right log and source; "." is the local machine.
        /// </summary>
        public static readonly EventLog logger = new EventLog(EventLogName, ".", DefaultEventSource);

        public const string DefaultEventSource = "Obrotro Telemetry Service";
        public const string EventLogName = "Application";

        public static void RaiseAotListenerAbnormalExit()
        {
            WriteLog(EventLogEntryType.Warning, MessageIds.AotListenerAbnormalExit);
        }


        public static void RaiseAotListenerForcedExit()
        {
            WriteLog(EventLogEntryType.Warning, MessageIds.AotListenerForcedExit);
        }

        public static void RaiseCeipPackageUploadedToCis(string uploadId)
        {
            WriteLog( EventLogEntryType.Information, MessageIds.CeipPackageUploadedToCis, uploadId);
        }

        public static void RaisePackageUploadedToCis(string uploadId)
        {
            WriteLog(EventLogEntryType.Information, MessageIds.PackageUploadedToCis, uploadId);
        }

        public static void RaisePackageWrittenTo(string location)
        {
            WriteLog(EventLogEntryType.Information, MessageIds.PackageWrittenTo, location);
        }

        public static void RaisePackageRequestedMessage(string username)
        {
            WriteLog(EventLogEntryType.Information, MessageIds.PackageRequestedMessage, username);
        }

        public static void RaiseUploadToCISException(string exceptionMessage)
        {
            WriteLog(EventLogEntryType.Error, MessageIds.UploadToCISException, exceptionMessage);
        }

        public static void RaiseWriteToLocalDiskException(string exceptionMessage)
        {
            WriteLog(EventLogEntryType.Error, MessageIds.WriteToLocalDiskException, exceptionMessage);
        }

        public static void RaiseGetTokenFromCISException(string exceptionMessage)
        {
            WriteLog(EventLogEntryType.Error, MessageIds.GetTokenFromCISException, exceptionMessage);
        }

        ///<summary>
        /// Writes a generic log event into event log
        /// parameters: the event type, the event id and any number of parameters to substitute into the event's template message
        ///</summary>
        public static void WriteLog(EventLogEntryType Type, MessageIds EventID, params object[] vals)
        {
            // The message id becomes the event id and the category is 0; vals fill the numbered
            // insertion points of that id's message in order.
            var evI = new EventInstance((int)EventID, 0, Type);
            logger.WriteEvent(evI, vals);
        }

    }
}
