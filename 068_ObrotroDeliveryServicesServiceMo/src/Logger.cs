/*
 * Wraps one named tracer for the monitor's trace output and sends collection failures to the
 * shared logging facility as exception entries. The four Trace methods pass a format string and
 * its arguments straight to the tracer at error, information, verbose or warning level.
 * LogCollectionException pairs the exception with a localized resource message and hands it to the
 * private LogException, which adds category 2200 and the Exception message type.
 */
using System;
using System.ComponentModel;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.ServiceMonitor.Monitor.Properties;
using CL = Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.ServiceMonitor.Monitor
{
    [LoggingConstantsClass]
    public static class Logger
    {
        [LoggingCategory("Obrotro Monitor Service")]
        public const short LoggingCategory = 2200;

        public const short CollectionException = 1;

        /// <summary>
        /// Built once when the class is first used, from the shared tracer prefix plus
        /// ServiceMonitor, so every Trace call here writes to this one tracer.
        /// </summary>
        private static readonly Tracer Tracer = TracerManager.GetTracer(string.Concat(TracerManager.OBROTRO_PREFIX, "ServiceMonitor"));

        [Localizable(false)]
        public static void TraceError(string msg, params object[] args)
        {
            Tracer.WriteError(msg, args);
        }

        [Localizable(false)]
        public static void TraceInfo(string msg, params object[] args)
        {
            Tracer.WriteInformation(msg, args);
        }

        [Localizable(false)]
        public static void TraceVerbose(string msg, params object[] args)
        {
            Tracer.WriteVerbose(msg, args);
        }

        [Localizable(false)]
        public static void TraceWarning(string msg, params object[] args)
        {
            Tracer.WriteWarning(msg, args);
        }

        #region Logging methods

        public static void LogCollectionException(Exception ex)
        {
            LogException(CollectionException, ex, Resources.ExceptionInCollection_Error_LogMessage);
        }

        /// <summary>
        /// Every entry logged here carries this class's category and the Exception message type;
        /// only the code and text come from the caller.
        /// </summary>
        private static void LogException(short code, Exception exception, string msg)
        {
            CL.Logger.LogMessage(code, LoggingCategory, CL.MessageType.Exception, exception, msg);
        }
        #endregion
    }
}
