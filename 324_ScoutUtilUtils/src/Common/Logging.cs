/*
 * Writes timestamped lines to the Trace listeners, each level gated by one TraceSwitch named
 * TraceLevelSwitch whose level comes from the application configuration. Error, Warning, Info and
 * Debug check TraceError, TraceWarning, TraceInfo and TraceVerbose. For example, a switch set to
 * Warning lets Error and Warning through and drops Info and Debug.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace ScoutUtil.Utils.Common
{
    public static class Logging
    {
        /// <summary>
        /// Timestamps use a 24-hour clock with millisecond precision.
        /// </summary>
        private static string logTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";
        private static TraceSwitch globalTraceSwitch = new TraceSwitch("TraceLevelSwitch", "Global trace level switch");

        public static string LogFilePath
        {
            get
            {
                // Returns the file name behind the first listener whose type is exactly
                // TextWriterTraceListener, skipping subclasses, or an empty string when none is
                // registered.
                foreach (TraceListener listener in Trace.Listeners)
                {
                    if (listener.GetType() == typeof(TextWriterTraceListener))
                    {
                        FileStream fs = ((StreamWriter)((TextWriterTraceListener)listener).Writer).BaseStream as FileStream;
                        return fs.Name;
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Caller info is filled in by the compiler at each call site unless methodName is given.
        /// The ex argument is written to the log only when no message is given.
        /// </summary>
        public static void Error(
            string message = null,
            Exception ex = null,
            [CallerMemberName] string methodName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            // The caller's member, source file and line are appended on indented lines after the
            // message.
            Trace.WriteLineIf(globalTraceSwitch.TraceError,
                string.Format("{0} ERROR: {1} \r\n\tIn:{2} \r\n\tSource file: {3}\r\n\tLine: {4}",
                    DateTime.Now.ToString(logTimeFormat), message ?? ex?.Message, methodName, sourceFilePath, sourceLineNumber));
        }

        public static void Info(string message)
        {
            Trace.WriteLineIf(globalTraceSwitch.TraceInfo, string.Format("{0} INFO: {1}", DateTime.Now.ToString(logTimeFormat), message));

        }

        public static void Warning(string message)
        {
            Trace.WriteLineIf(globalTraceSwitch.TraceWarning, string.Format("{0} WARNING: {1}", DateTime.Now.ToString(logTimeFormat), message));
        }

        public static void Debug(string message)
        {
            Trace.WriteLineIf(globalTraceSwitch.TraceVerbose, string.Format("{0} DEBUG: {1}", DateTime.Now.ToString(logTimeFormat), message));
        }
    }
}
