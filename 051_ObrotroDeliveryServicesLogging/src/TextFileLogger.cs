namespace Obrotro.DeliveryServices.Logging
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Text;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Logging.Common;
    using Obrotro.DeliveryServices.Logging.Interfaces;

    /// <summary>
    /// A basic log consumer that logs messages to a text file
    /// </summary>
    public class TextFileLogger : ILogConsumer
    {
        /// <summary>
        /// The tracer.
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Lock object to ensure only one thread writes to the text log at a time.
        /// </summary>
        private readonly object lockObject = new object();

        /// <summary>
        /// The file name
        /// </summary>
        private readonly string fileName;

        /// <summary>
        /// The log message format
        /// </summary>
        private const string LogMessageFormat = "{0} {1} {2} {3} {4}";

        /// <summary>
        /// Initializes a new instance of the <see cref="TextFileLogger"/> class.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The file name is null or empty.
        /// </exception>
        public TextFileLogger(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentOutOfRangeException("fileName");
            }

            this.fileName = fileName;
            // Writes a start marker at once, so an unwritable path is only traced here and does
            // not stop construction.
            this.WriteLogMessage("Initialised " + SystemTime.Now);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="TextFileLogger"/> class.
        /// </summary>
        ~TextFileLogger()
        {
            // Runs on the finalizer thread at an unpredictable time, possibly never; write
            // failures are caught in WriteLogMessage.
            this.WriteLogMessage("Closed " + SystemTime.Now);
        }

        /// <summary>
        /// Logs the message received.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="ev">The ev.</param>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "2")]
        public void LogMessageReceived(object sender, LogEvent ev)
        {
            this.WriteLogMessage(string.Format(LogMessageFormat, SystemTime.Now, ev.Id, ev.Category, ev.Type, ev.Message));
        }

        /// <summary>
        /// Writes the log message.
        /// </summary>
        /// <param name="message">The message.</param>
        private void WriteLogMessage(string message)
        {
            // Serializes the open, append and close steps so lines from parallel callers do not
            // interleave within this instance.
            lock (this.lockObject)
            {
                try
                {
                    // Grant write permissions for the process, but allow others opening the file for reading to open anyway.
                    var fileStream = new FileStream(this.fileName, FileMode.Append, FileAccess.Write, FileShare.Read, 0x800);
                    // Disposing the writer also closes the underlying stream.
                    using (TextWriter writer = new StreamWriter(fileStream, Encoding.UTF8))
                    {
                        writer.WriteLine(message);
                    }
                }
                // A catch-all is used because the aim here is not to fail to log the message,
                // not to let application exceptions propagate back through the logging tier.
                catch (Exception ex)
                {
                    // We can't log here because we have no access to an ILogger object
                    Tracer.WriteInformation("Failed to write log message: {0}", ex);
                }
            }
        }
    }
}
