/*
 * Gives each derived instance its own verbose TraceSource, named from its runtime type and a
 * per-type creation count and wired to the global listeners; when LogPath is set, the source also
 * writes to that text file. LogPath only affects instances built after it is set.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace Obrotro.SmartChecks.Core
{
    public abstract class TraceSourceProvider
    {
        protected TraceSource Logger { get; private set; }
        protected static string path;
        private static readonly ConcurrentDictionary<Type, int> mTypeCountTracker = new ConcurrentDictionary<Type, int>();

        public static string LogPath
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
            }
        }
        protected TraceSourceProvider()
        {
            // Counts instances per concrete type: the third instance of a type gets 3, naming its
            // source like TypeName.3.
            var addedValue = mTypeCountTracker.AddOrUpdate(
                this.GetType(),
                1,
                (k, v) => v = v + 1);

            TraceSource traceSource = null;
            if (!string.IsNullOrEmpty(path))
            {
                // With a log file the name is prefixed by local creation time, using hh, the
                // 12-hour clock.
                traceSource = new TraceSource(String.Concat(DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd hh:mm:ss.fff"),
                    "  ", this.GetType().Name, ".", addedValue),
                    SourceLevels.Verbose);
                GlobalTraceListeners.Instance.SetUpWriterSource(traceSource, path);
            }
            else
            {
                traceSource = new TraceSource(String.Concat(this.GetType().Name, ".", addedValue),
                    SourceLevels.Verbose);
                GlobalTraceListeners.Instance.SetUpTraceSource(traceSource);
            }
            this.Logger = traceSource;
        }

        static TraceSourceProvider()
        {
            // for debugging purpose
            Trace.AutoFlush = true;
        }
    }
}
