using System;
using System.Diagnostics;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.EventLogging
{
    // ReSharper disable once InconsistentNaming
    public class CreateEventSourceStep : DeploymentStep
    {
        public string LogName { get; private set; }
        public string EventSourceName { get; private set; }
        public int MaximumKilobytes { get; private set; }
        /// <summary>
        /// 20 * 1024 = 20480 KB, which is 20 MB and a multiple of 64, so it passes the constructor
        /// check.
        /// </summary>
        private const int DefaultMaximumKilobytes = 20 * 1024; // default is 512K*40 = 20MB

        /// <summary>
        /// Step to create an event source. If the event source exists and its in
        /// the given logname, do nothing. If it exists but with another log name
        /// then an exception is thrown.
        /// </summary>
        public CreateEventSourceStep(
            string logName, 
            string sourceName)
            :this(logName, sourceName, DefaultMaximumKilobytes)
        {}

        public CreateEventSourceStep(
            string logName, 
            string sourceName, 
            int maximumKilobytes)
        {
            if (string.IsNullOrEmpty(logName)) 
            {
                throw new ArgumentOutOfRangeException("logName");
            }
            if (string.IsNullOrEmpty(sourceName)) 
            {
                throw new ArgumentOutOfRangeException("sourceName");
            }
            // The size must be positive and a multiple of 64 KB. For example, 1000 is rejected,
            // while 1024 and 20480 are accepted.
            if (maximumKilobytes <= 0 || maximumKilobytes % 64 != 0)
            {
                throw new ArgumentOutOfRangeException ("maximumKilobytes");
            }
            LogName = logName;
            EventSourceName = sourceName;
            MaximumKilobytes = maximumKilobytes;
        }

        public override void Execute(System.Collections.Generic.IDictionary<string, object> propertyBag)
        {
            Trace.WriteLine(String.Format("CreateEventSourceStep: Log: {0} Source: {1}", LogName, EventSourceName));
            // An existing source is accepted only if it already belongs to this log. Log names are
            // compared ignoring case.
            if (EventLog.SourceExists(EventSourceName))
            {
                var eventSourceLog = EventLog.LogNameFromSourceName(EventSourceName, ".");
                if (String.Compare(eventSourceLog, LogName, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    Trace.WriteLine(String.Format("The given event source ({0}) exists " +
                                                  "but has a different log ({1}) from the " +
                                                  "existing one ({2}) ", EventSourceName, LogName, eventSourceLog));
                    // A source belongs to exactly one log, so a source registered under another
                    // log cannot be reused here and the step fails.
                    throw new InvalidEventLogNameException
                    {
                        ExistingSourceName = EventSourceName,
                        ExistingLogName = eventSourceLog,
                        GivenLogName = LogName,
                    };
                }
                else
                {
                    Trace.WriteLine(String.Format("Source: {0} already exists...do nothing", EventSourceName));
                }
            }
            else
            {
                // Whether the log existed is read before the source is created, because creating
                // the source can create the log too.
                var logExists = EventLog.Exists(LogName);
                Trace.WriteLine(string.Format("Creating event source. Source is '{0}' Log is '{1}'", EventSourceName, LogName));
                EventLog.CreateEventSource(EventSourceName, LogName);

                /*
                 * It was previously thought that the EventLog.CreateEventSource call will automatically create 
                 * the specified EventLog if it doesn't exist. Apparently that's no longer the case - at least on
                 * Windows 2012 R2 where this bug was discovered.                  
                 * 
                 * We need to obtain a reference so the maximum kilobytes can be set.
                 *
                 * http://connect.microsoft.com/VisualStudio/feedback/details/941880/eventlog-createeventsource-fails-when-no-log-of-that-name-is-present
                */
                if (!logExists)
                {
                    // The size is set only on a log created by this step, so an existing log keeps
                    // its current size. The lookup compares names case-sensitively.
                    var eventLog = EventLog.GetEventLogs().Where(log => LogName.Equals(log.Log)).FirstOrDefault();
                    if (eventLog != null)
                    {
                        Trace.WriteLine(String.Format("Resizing maximum log size to {0} kb", MaximumKilobytes));
                        eventLog.MaximumKilobytes = MaximumKilobytes;
                    }
                    else
                    {
                        // If the new log is not found, it keeps the system default size and the
                        // step still succeeds.
                        Trace.WriteLine("Unable to find newly created log to set maximum log size");
                    }
                }
            }
            Trace.WriteLine("CreateEventSourceStep:Install ends");
        }
    }
}
