using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Logging.Interfaces;
using Obrotro.DeliveryServices.Logging.Properties;
using Obrotro.DeliveryServices.CoreUtilities;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.Logging
{
    /// <summary>
    /// Implements <see cref="ILogger"/> with optional suppression of duplicated
    /// messages.
    /// </summary>
    public class LoggerImpl : ILogger
    {
        /// <summary>
        /// The log category id
        /// </summary>
        public const ushort LogCategoryId = 8;

        /// <summary>
        /// The log supression warning id
        /// </summary>
        public const ushort LogSupressionWarningId = 1;

        /// <summary>
        /// The log supression information id
        /// </summary>
        public const ushort LogSupressionInformationId = 2;

        /// <summary>
        /// The consumers of the lgo messages
        /// </summary>
        private readonly List<ILogConsumer> consumers;

        /// <summary>
        /// The duplicate interval
        /// </summary>
        private readonly TimeSpan duplicateInterval;

        /// <summary>
        /// The duplicate limit
        /// </summary>
        private readonly int duplicateLimit;

        /// <summary>
        /// Which log records are being tracked
        /// </summary>
        private readonly IDictionary<string, LogRecord> logRecords = new Dictionary<string, LogRecord>();

        /// <summary>
        /// The cleaning frequency
        /// </summary>
        private const int cleaningFrequency = 100;

        /// <summary>
        /// The log attempts
        /// </summary>
        private int logAttempts;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoggerImpl"/> class.
        /// </summary>
        /// <param name="logConsumers">The log consumers.</param>
        /// <param name="duplicateInterval">The duplicate interval.</param>
        /// <param name="duplicateLimit">The duplicate limit.</param>
        public LoggerImpl(IEnumerable<ILogConsumer> logConsumers, TimeSpan duplicateInterval, int duplicateLimit)
        {
            // The sequence is copied once here, so the parser's deferred query is run, and its
            // consumers created, during construction.
            this.consumers = new List<ILogConsumer>(logConsumers);
            this.duplicateInterval = duplicateInterval;
            this.duplicateLimit = duplicateLimit;
        }

        /// <summary>
        /// Gets the consumers.
        /// </summary>
        /// <value>The consumers.</value>
        public ReadOnlyCollection<ILogConsumer> Consumers
        {
            // A new read-only wrapper is returned on each call; it still reflects the live list
            // rather than a snapshot.
            get { return new ReadOnlyCollection<ILogConsumer>(this.consumers); }
        }

        /// <summary>
        /// Called when [log event].
        /// </summary>
        /// <param name="ev">The ev.</param>
        protected void OnLogEvent(LogEvent ev)
        {
            int successfulLogCount = 0;

            // Each consumer is isolated, so one failing output does not stop the others from
            // receiving the event.
            foreach (var consumer in this.consumers)
            {
                try
                {
                    consumer.LogMessageReceived(this, ev);
                    successfulLogCount++;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError("Failed to log event for consumer {0} : {1}", consumer, ex);
                    Logger.FailedToWriteToLog(ex);
                }
            }

            // Only when every consumer threw, or when there are none, does the message go to the
            // default event log.
            if (successfulLogCount == 0)
            {
                // We couldn't log to anything, which is not very good. 
                // There's nothing better we can do than to log it to the default
                // event log.
                Logger.DefaultEventLog.LogMessage(ev.Id, ev.Category, ev.Type, null, ev.Message);
            }
        }

        /// <summary>
        /// Creates the exception message.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <returns>An exception message include inner exception data.</returns>
        protected static string CreateExceptionMessage(Exception ex)
        {
            if (ex == null)
            {
                return string.Empty;
            }

            var sb = new StringBuilder();
            // The leading blank line puts exception details on a new line after the caller's
            // message.
            sb.AppendLine();
            sb.AppendLine(ex.GetType().AssemblyQualifiedName);
            sb.AppendLine(ex.Message);
            if (ex.Data.Keys.Count > 0)
            {
                foreach (var key in ex.Data.Keys)
                {
                    // Null keys and null values are skipped so that no empty "key: " lines are
                    // written.
                    if (key != null)
                    {
                        var value = ex.Data[key];
                        if (value != null)
                        {
                            sb.AppendLine(string.Format("{0}: {1}", key, value));
                        }
                    }
                }
            }

            sb.AppendLine(ex.StackTrace);
            if (ex.InnerException != null)
            {
                // Recurses down the inner-exception chain, appending each level in the same
                // layout.
                sb.Append(CreateExceptionMessage(ex.InnerException));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Logs a message at the specified log level
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="categoryId">The category id.</param>
        /// <param name="severity">Type of the message.</param>
        /// <param name="ex">The exception.</param>
        /// <param name="localisedMessage">The message.</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        [SuppressMessage(
            "Microsoft.Design", 
            "CA1031:DoNotCatchGeneralExceptionTypes", 
            MessageId = "OnLogEvent")]
        public void LogMessage(
            ushort eventId, 
            ushort categoryId, 
            MessageType severity, 
            Exception ex, 
            string localisedMessage)
        {
            // The record is looked up or created before the check, so even a suppressed message
            // keeps a tracked entry.
            var logRecord = GetLogRecord(eventId, categoryId, localisedMessage);

            // Synchronized on the instance, so the record dictionary and counters are not updated
            // by two threads at once.
            if (this.ShouldLogMessage(logRecord))
            {
                this.UpdateLogRecord(logRecord);
                // The exception text is appended after the key is built, so messages that differ
                // only in their exception still count as duplicates.
                var logEvent = new LogEvent(localisedMessage + CreateExceptionMessage(ex), severity, categoryId, eventId);
                this.OnLogEvent(logEvent);
            }
        }

        /// <summary>
        /// Gets the log record based on this event.
        /// </summary>
        /// <param name="eventId">The event id.</param>
        /// <param name="categoryId">The category id.</param>
        /// <param name="localisedMessage">The localised message.</param>
        /// <returns>
        /// The log record for this event type
        /// </returns>
        private LogRecord GetLogRecord(ushort eventId, ushort categoryId, string localisedMessage)
        {
            LogRecord logRecord;

            // Create a unique key for the log record
            var key = categoryId + "_" + eventId + "_" + localisedMessage;
            // The key joins category, event id and message text; for example category 8, event 1
            // and "x" give "8_1_x".
            if (!this.logRecords.TryGetValue(key, out logRecord))
            {
                // Create a new log record if one doesn't exist
                logRecord = new LogRecord
                {
                    CategoryId = categoryId,
                    EventId = eventId,
                    Message = localisedMessage
                };

                // Add the new log record to the list of records
                this.logRecords[key] = logRecord;
            }

            return logRecord;
        }

        /// <summary>
        /// Determines whether this message should be logged based on duplication suppression.
        /// </summary>
        /// <param name="logRecord">The log record.</param>
        /// <returns>
        /// True if the message should be logged otherwise false
        /// </returns>
        private bool ShouldLogMessage(LogRecord logRecord)
        {
            bool shouldLog = true;

            // Should we suppress this message
            if (logRecord.MessageCounter >= this.duplicateLimit && !this.DuplicationIntervalExpired(logRecord))
            {
                // Suppress located message
                shouldLog = false;

                // If we've just started suppressing messages, record that
                if (logRecord.SupressionCounter == 0)
                {
                    // The warning is emitted only on the first suppressed copy, not on every one.
                    this.LogStartSuppression(logRecord);
                }

                // Increment the suppression counter
                ++logRecord.SupressionCounter;
            }

            return shouldLog;
        }

        /// <summary>
        /// Updates the log record.
        /// </summary>
        /// <param name="logRecord">The log record.</param>
        private void UpdateLogRecord(LogRecord logRecord)
        {
            // A new record starts its window at the first message logged.
            if (logRecord.MessageCounter == 0)
            {
                // Log message for the first time
                ++logRecord.MessageCounter;
                logRecord.OldestMessageTime = SystemTime.Now;
            }
            else if (this.DuplicationIntervalExpired(logRecord))
            {
                // Log message outside of suppression interval
                if (logRecord.SupressionCounter > 0)
                {
                    // The end-of-suppression summary is logged only when the window has expired
                    // and a message is actually logged, so copies suppressed with no later message
                    // are never reported.
                    this.LogEndSuppression(logRecord);
                    logRecord.SupressionCounter = 0;
                }

                // The counter restarts at 1 because this message itself opens the new window.
                logRecord.MessageCounter = 1;
                logRecord.OldestMessageTime = SystemTime.Now;
            }
            else
            {
                // Log message inside of suppression interval
                ++logRecord.MessageCounter;
            }

            // The counter is never reset, so after 100 logged messages every later logged message
            // scans the whole dictionary.
            this.logAttempts++;
            if (this.logAttempts > cleaningFrequency)
            {
                // Check expired log messages on a regular basis
                this.CleanLogRecords();
            }
        }

        /// <summary>
        /// Cleans up out of date log records.
        /// </summary>
        private void CleanLogRecords()
        {
            DateTime currentTime = SystemTime.Now;
            // The expired keys are gathered into an array first, because removing entries while
            // enumerating the dictionary would throw.
            var oldKeys = (from m in from v in this.logRecords select new { v, logRecord = v.Value }
                           where this.DuplicationIntervalExpired(m.logRecord, currentTime)
                           select m.v.Key).ToArray();

            // Remove any log records which are out of date.
            foreach (var key in oldKeys)
            {
                this.logRecords.Remove(key);
            }
        }

        /// <summary>
        /// Determines whether the duplication interval has passed for this log record.
        /// </summary>
        /// <param name="logRecord">The log record.</param>
        /// <returns>
        /// True if the duplication interval has passed otherise false
        /// </returns>
        private bool DuplicationIntervalExpired(LogRecord logRecord)
        {
            return this.DuplicationIntervalExpired(logRecord, SystemTime.Now);
        }

        /// <summary>
        /// Determines whether the duplication interval has passed for this log record at the specified time.
        /// </summary>
        /// <param name="logRecord">The log record.</param>
        /// <param name="currentTime">The current time.</param>
        /// <returns>
        /// True if the duplication interval has passed otherwise false
        /// </returns>
        private bool DuplicationIntervalExpired(LogRecord logRecord, DateTime currentTime)
        {
            // The boundary is inclusive: a message exactly one interval after the oldest one
            // counts as outside the window.
            return (currentTime - logRecord.OldestMessageTime) >= this.duplicateInterval;
        }

        /// <summary>
        /// Logs the start of message suppression.
        /// </summary>
        /// <param name="logRecord">The log record.</param>
        private void LogStartSuppression(LogRecord logRecord)
        {
            var suppressMessage = string.Format(Resources.LogSuppressionWarning, logRecord.CategoryId, logRecord.EventId, logRecord.Message);
            var logEvent = new LogEvent(
                            suppressMessage,
                            MessageType.Warning,
                            LogCategoryId,
                            LogSupressionWarningId);

            // Sent directly to the consumers, not through LogMessage, so the warning is itself
            // never counted or suppressed.
            this.OnLogEvent(logEvent);
        }

        /// <summary>
        /// Logs the end of message suppression.
        /// </summary>
        /// <param name="logRecord">The log record.</param>
        private void LogEndSuppression(LogRecord logRecord)
        {
            var statMessage = string.Format(
                                Resources.LogSuppressionInformation,
                                logRecord.CategoryId,
                                logRecord.EventId,
                                logRecord.Message,
                                logRecord.SupressionCounter);

            var logEvent = new LogEvent(
                            statMessage,
                            MessageType.Information,
                            LogCategoryId,
                            LogSupressionInformationId);

            // The count passed is the number of copies held back during the window that has just
            // ended.
            this.OnLogEvent(logEvent);
        }
    }
}
