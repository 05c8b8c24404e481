using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using System;
using System.Management.Automation;
using System.Text;

namespace Obrotro.DeliveryServices.PowerShell.Command.Runner.Helpers
{
    [LoggingConstantsClass]
    public static class CmdRunnerLogger
    {
        [LoggingCategory("PowerShell Command Runner")]
        public const short CommandRunner = 2850;
        public const short RunException = 1;

        /// <summary>
        /// Log an unexpected exception to the EventLog.
        ///
        /// Writes a details of the exception to the EventLog (includes all sensitive information).
        /// Also writes the details to the trace log.
        /// </summary>
        /// <param name="exception">The unexpected exception that needs to be logged.</param>
        public static void PowerShellCommandRunnerLogException(Exception exception)
        {
            // An empty message is skipped by FormatMessage, so only the exception text reaches the
            // EventLog.
            PowerShellCommandRunnerLogException(exception, string.Empty);
        }

        /// <summary>
        /// Log an unexpected exception to the EventLog.
        ///
        /// Writes a details of the exception to the EventLog.
        /// Writes a localised message to the EventLog (excludes the sensitive information).
        /// Also writes the details to the trace log.
        /// </summary>
        /// <param name="exception">The unexpected exception that needs to be logged.</param>
        /// <param name="localisedMessage">A localised message that can be included in the EventLog but doesn't include any sensitive information.</param>
        public static void PowerShellCommandRunnerLogException(Exception exception, string localisedMessage)
        {
            // Trace the full exception first so the details are recorded even if writing to the
            // EventLog fails below.
            CmdRunnerTraceHelper.Tracer.WriteError("Error running PowerShell Command: {0}", exception);
            try
            {
                // The message ID and category pair, RunException under CommandRunner, identify
                // this entry in the EventLog.
                Logger.LogMessage(
                    RunException, //messageID;
                    CommandRunner, //logCategory;
                    MessageType.Error, // messageType;
                    exception, // exception;
                    FormatMessage(exception, localisedMessage)// logMessage;
                );
            }
            catch (Exception ex)
            {
                // Failures are only traced and not rethrown, so a logging problem never hides the
                // exception the caller is already handling.
                CmdRunnerTraceHelper.Tracer.WriteError("Unable to log message to the EventLog: {0}", ex);
            }
        }

        /// <summary>
        /// This creates a message that includes the inner exception messaegs that may be useful in debugging.
        /// This is suitable for the EventLog as this should not include any sensitive data.
        /// </summary>
        /// <param name="exception">The top level exception that occurred.</param>
        /// <param name="localisedMessage">Should be generic localised message without any sensitive data.</param>
        /// <returns></returns>
        private static string FormatMessage(Exception exception, string localisedMessage)
        {
            StringBuilder message = new StringBuilder();
            if (!string.IsNullOrEmpty(localisedMessage))
            {
                // Appended with no separator, so the localised text runs straight into the
                // exception message unless it ends with its own spacing.
                message.Append(localisedMessage);
            }
            message.AppendLine(exception.Message);
            // Add any useful inner exception details that will help in debugging
            RuntimeException innerException = exception.InnerException as RuntimeException;
            // Only a RuntimeException one level down is unwrapped; deeper or other inner
            // exceptions add nothing to the message.
            if (innerException != null)
            {
                // The error record's exception is used rather than the inner exception's own
                // message.
                message.AppendLine(innerException.ErrorRecord.Exception.Message);
            }
            return message.ToString();
        }
    }
}
