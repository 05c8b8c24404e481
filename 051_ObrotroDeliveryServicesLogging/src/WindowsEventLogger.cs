using System;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Logging.Interfaces;
using Obrotro.DeliveryServices.Logging.Properties;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.Logging
{
    /// <summary>
    /// A consumer that logs to a windows event logger.
    /// </summary>
    public class WindowsEventLogger : ILogConsumer, IDisposable
    {
        /// <summary>
        /// The tracer.
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// The event log
        /// </summary>
        private EventLog log;

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowsEventLogger"/> class.
        /// </summary>
        /// <param name="sourceName">Name of the source.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// Source name is null or empty
        /// </exception>
        /// <exception cref="ConfigurationErrorsException">
        /// The specified source does not exist.
        /// </exception>
        public WindowsEventLogger(string sourceName)
        {
            if (string.IsNullOrEmpty(sourceName))
            {
                throw new ArgumentOutOfRangeException("sourceName");
            }

            this.SourceName = sourceName;
            // SourceExists can throw SecurityException when the process lacks rights to search
            // every event log.
            if (!EventLog.SourceExists(this.SourceName))
            {
                Tracer.WriteInformation("The Windows Event Logger cannot write to the non-existent source: '{0}'", this.SourceName);
                var err = String.Format(Resources.NonExistentSourceFormat, this.SourceName);
                // The error is also written to the default log before the throw, so it is recorded
                // even when the caller swallows the exception.
                Logger.DefaultLogMessage(err, MessageType.Error);
                throw new ConfigurationErrorsException(err);
            }

            // The log name is looked up from the source, so the source decides which event log
            // receives the entries.
            this.LogName = EventLog.LogNameFromSourceName(this.SourceName, System.Environment.MachineName);

            this.log = new EventLog(this.LogName, System.Environment.MachineName, this.SourceName);
        }

        /// <summary>
        /// Gets the name of the source.
        /// </summary>
        /// <value>The name of the source.</value>
        public string SourceName { get; private set; }

        /// <summary>
        /// Gets the name of the log.
        /// </summary>
        /// <value>The name of the log.</value>
        public string LogName { get; private set; }

        /// <summary>
        /// Logs the message received.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="ev">The event.</param>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "2",
            Justification = "There is validation made in the constructor."), 
         SuppressMessage(
             "Microsoft.Design",
             "CA1062:Validate arguments of public methods", 
             MessageId = "1")]
        public void LogMessageReceived(object sender, LogEvent ev)
        {
            // After Dispose the log is null, and later messages are dropped silently instead of
            // throwing.
            if (this.log == null)
            {
                return;
            }

            // The casts follow WriteEntry's int event id and short category; a category above
            // 32767 wraps to a negative value.
            this.log.WriteEntry(ev.Message, ConvertMessageType(ev.Type), (int)ev.Id, (short)ev.Category);
        }

        /// <summary>
        /// Convert the message types.
        /// </summary>
        /// <param name="severity">The severity.</param>
        /// <returns>An EventLogEntryType</returns>
        private static EventLogEntryType ConvertMessageType(MessageType severity)
        {
            switch (severity)
            {
                case MessageType.Success:
                    return EventLogEntryType.SuccessAudit;

                case MessageType.Information:
                    return EventLogEntryType.Information;

                case MessageType.Warning:
                    return EventLogEntryType.Warning;

                case MessageType.Error:
                // Unknown types are written as errors so that they are not under-reported.
                default:
                    return EventLogEntryType.Error;
            }
        }

        /// <summary>
        /// Closes and releases any resources being used.
        /// </summary>
        public void Dispose()
        {
            if (this.log != null)
            {
                // Nulling the field after disposing makes a repeated Dispose a no-op.
                this.log.Dispose();
                this.log = null;
            }
        }
    }
}
