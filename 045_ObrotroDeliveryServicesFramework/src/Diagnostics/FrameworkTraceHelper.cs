using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Obrotro.DeliveryServices.Framework.Install;

namespace Obrotro.DeliveryServices.Framework.Diagnostics
{
    /// <summary>
    /// Copies the trace written during an operation into a log file of its own.
    /// </summary>
    public static class FrameworkTraceHelper
    {
        /// <summary>
        /// Local time to the millisecond, for log file names, e.g. 20240131-142501-042.
        /// </summary>
        public static string GetTimeStampSuffix()
        {
            return DateTime.Now.ToString("yyyyMMdd-HHmmss-fff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Traces into "category-timestamp.log" under the registry's log path until disposed.
        /// </summary>
        public static IDisposable GetFileTracerWrapper(string traceName, string category)
        {
            return StartFileTrace(DSRegistry.GetRegistry().Path.LogPath, category, traceName);
        }

        internal static IDisposable StartFileTrace(string logPath, string fileStem, string traceName)
        {
            DSPath.EnsureDirectoryExists(logPath);
            string file = Path.Combine(logPath, string.Format("{0}-{1}.log", fileStem, GetTimeStampSuffix()));
            return new FileTrace(new TextWriterTraceListener(file, fileStem), traceName);
        }

        private sealed class FileTrace : IDisposable
        {
            private TraceListener listener;

            internal FileTrace(TraceListener listener, string traceName)
            {
                this.listener = listener;
                Trace.Listeners.Add(listener);
                Trace.WriteLine(string.Format("{0} starts", traceName));
            }

            public void Dispose()
            {
                if (listener != null)
                {
                    Trace.Listeners.Remove(listener);
                    listener.Flush();
                    listener.Close();
                    listener = null;
                }
            }
        }
    }
}
