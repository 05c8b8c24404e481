/*
 * Keeps one process-wide set of trace listeners and copies it into each trace source handed over,
 * optionally adding a text file listener first. AddListener fills the set, as Enable-Tracing does.
 * Listeners are copied when a source is set up, so a source set up before a listener is added
 * never gets that listener.
 */
using System.Diagnostics;
using System.IO;

namespace Obrotro.SmartChecks.Core
{
    public class GlobalTraceListeners
    {
        private TraceListenerCollection mContainer;
        private const string GLOBAL_SOURCE = "global";

        #region .ctor

        /// <summary>
        /// The nested holder defers building the singleton until Instance is first read, and type
        /// initialization runs that construction once.
        /// </summary>
        private class Nested
        {
            internal static readonly GlobalTraceListeners mInstance = new GlobalTraceListeners();
        }

        public static GlobalTraceListeners Instance
        {
            get { return Nested.mInstance; }
        }

        private GlobalTraceListeners()
        {
            mContainer = new TraceSource(GLOBAL_SOURCE).Listeners;
        }

        #endregion

        #region Public Methods

        public void AddListener(TraceListener listener)
        {
            if (listener != null)
            {
                mContainer.Add(listener);
            }
        }

        public void SetUpTraceSource(TraceSource traceSource)
        {
            if (traceSource != null)
            {
                traceSource.Listeners.AddRange(mContainer);
            }
        }

        public void SetUpWriterSource(TraceSource traceSource, string path)
        {
            if (traceSource != null)
            {
                TextWriterTraceListener listener;
                if (!File.Exists(path))
                {
                    listener = new TextWriterTraceListener(File.CreateText(path));
                }
                else
                {
                    listener = new TextWriterTraceListener(new StreamWriter(path, true));
                }
                traceSource.Listeners.Add(listener);
                traceSource.Listeners.AddRange(mContainer);
            }
        }

        #endregion
    }
}
