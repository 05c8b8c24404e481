using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Obrotro.DeliveryServices.Admin.Utils.Properties;

namespace Obrotro.DeliveryServices.Admin.Utils.Logging
{
    /// <summary>
    /// Static front for logging; all calls go to the current ILogger, which is an EventLogLogger
    /// unless SetLogger replaces it.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Built in the static initializer, so event log setup runs the first time Logger is used.
        /// </summary>
        private static ILogger loggingComponent = new EventLogLogger();

        public static void LogFormattedException(Exception e, [Localizable(false)]string messageFormat, params object[] args)
        {
            // The same message goes both to the event log and to the trace, with event id 0.
            loggingComponent.LogException(e, string.Format(messageFormat, args), 0);
            TraceException(e, string.Format(messageFormat, args));
        }

        public static void LogException(Exception e, [Localizable(true)]string message)
        {
            loggingComponent.LogException(e, message, 0);
            // Traces the inner exception under the outer message, unlike LogFormattedException,
            // which traces the exception itself. When there is no inner exception, a null
            // exception is passed on.
            TraceException(e.InnerException, e.Message);
        }

        public static void Error([Localizable(true)]string message)
        {
            loggingComponent.Error(message, 0);
        }

        /// <summary>
        /// Throws FormatException if the placeholders in the format do not match args.
        /// </summary>
        public static void Error([Localizable(true)]string messageFormat, params object[] args)
        {
            Error(string.Format(messageFormat, args));
        }

        public static void Warning([Localizable(true)]string message)
        {
            loggingComponent.Warning(message, 0);            
        }

        public static void Warning([Localizable(true)]string messageFormat, params object[] args)
        {
            Warning(string.Format(messageFormat, args));
        }

        public static void Info([Localizable(true)]string message)
        {
            loggingComponent.Info(message, 0);
        }

        public static void Info([Localizable(true)]string messageFormat, params object[] args)
        {
            Info(string.Format(messageFormat, args));
        }

        /// <summary>
        ///   This method sets the current instance of ILogger. This instance is used by
        ///   all other static Log methods in this static class.
        /// </summary>
        /// <param name="logger"> is the instance of the ILogger class that will be used for logging. </param>
        public static void SetLogger(ILogger logger)
        {
            // There is no null check; setting null makes every later call throw
            // NullReferenceException.
            loggingComponent = logger;
        }

        /// <summary>
        /// The method logs a message to the trace. It is recommended to use this
        /// due to the fact that the trace can be disabled from a config file, hence
        /// giving the administrator the option to enable detail logging whenever necessary.
        /// </summary>
        /// <param name="e"> The exception from which the message was generated.
        /// It is used to obtain the stack trace. </param>
        /// <param name="message"> A descriptive message of the error </param>
        public static void TraceException(Exception e)
        {
            TraceException(e, e.Message);
        }

        public static void TraceException(Exception e, [Localizable(false)]string message)
        {
            loggingComponent.TraceException(e, message);
        }

        /// <summary>
        /// The method calls the real TraceException and also applies the args to the
        /// message.
        /// </summary>
        /// <param name="e"> The exception from which the message was generated.
        /// It is used to obtain the stack trace. </param>
        /// <param name="messageFormat"> is the message format. <see cref="string.Format(string,object[])"/> </param>
        /// <param name="args"> The args used for the format.
        /// <see cref="string.Format(string,object[])"/>
        /// </param>
        public static void TraceException(Exception e, [Localizable(false)]string messageFormat, params object[] args)
        {
            TraceException(e, string.Format(messageFormat, args));
        }

        public static void TraceError([Localizable(false)]string message)
        {
            loggingComponent.TraceError(message);
        }

        public static void TraceError([Localizable(false)]string messageFormat, params object[] args)
        {
            TraceError(string.Format(messageFormat, args));
        }

        public static void TraceInfo([Localizable(false)]string message)
        {
            loggingComponent.TraceInfo(message);
        }
        
        public static void TraceInfo([Localizable(false)]string messageFormat, params object[] args)
        {
            TraceInfo(string.Format(messageFormat, args));
        }

        public static void TraceWarning(string message)
        {
            loggingComponent.TraceWarning(message);
        }
        
        public static void TraceWarning([Localizable(false)]string messageFormat, params object[] args)
        {
            TraceWarning(string.Format(messageFormat, args));
        }
    }
}
