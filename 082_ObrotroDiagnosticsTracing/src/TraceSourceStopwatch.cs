/*
 * Stopwatch that starts in its constructor and, when disposed, stops and emits one Verbose trace
 * describing the elapsed time. A post-stop action, when given, builds the message itself and takes
 * precedence over the other two modes; a null result emits nothing. Otherwise a plain message has
 * "{Elapsed}" replaced, while a format string has "{{Elapsed}}" replaced and is then formatted
 * with its arguments. Cancel clears the state so Dispose stays silent, and with a null TraceSource
 * the text goes to Trace.TraceInformation with no level check.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Obrotro.Diagnostics.Tracing
{
    public sealed class TraceSourceStopwatch : Stopwatch, IDisposable
    {
        private TraceSource m_traceSource;
        private string m_message;
        private object[] m_args;
        private TraceSourcePostStopAction m_postStopAction;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TraceSourceStopwatch(TraceSource traceSource, string message)
        {
            m_traceSource = traceSource;
            m_message = message;
            Start();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TraceSourceStopwatch(TraceSource traceSource, string format, params object[] args)
        {
            m_traceSource = traceSource;
            m_message = format;
            m_args = args;
            Start();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TraceSourceStopwatch(TraceSource traceSource, TraceSourcePostStopAction postStopAction)
        {
            m_traceSource = traceSource;
            m_postStopAction = postStopAction;
            Start();
        }

        public void Dispose()
        {
            // Stopping first fixes Elapsed before any formatting or action runs, so trace work is
            // not timed.
            Stop();
            if (m_postStopAction != null)
            {
                // The action receives this stopwatch, so it can read Elapsed and return the text
                // or null.
                string message =  m_postStopAction(this);

                if (message != null)
                {
                    if (m_traceSource != null)
                    {
                        // Bit 16 is the only bit in Verbose that Information lacks, so this emits
                        // only when the switch is at Verbose or All.
                        if ((m_traceSource.Switch.Level & (SourceLevels.Verbose & ~SourceLevels.Information)) != 0)
                            m_traceSource.TraceEvent(TraceEventType.Verbose, 0, message);
                    }
                    else
                    {
                        Trace.TraceInformation(message);
                    }
                }
            }
            else if (m_message != null)
            {
                // Without arguments the message is used as literal text, so the single-brace token
                // is replaced.
                if (m_args == null)
                {
                    if (m_traceSource != null)
                    {
                        if ((m_traceSource.Switch.Level & (SourceLevels.Verbose & ~SourceLevels.Information)) != 0)
                            m_traceSource.TraceEvent(TraceEventType.Verbose, 0, m_message.Replace("{Elapsed}", Elapsed.ToString()));
                    }
                    else
                    {
                        Trace.TraceInformation(m_message.Replace("{Elapsed}", Elapsed.ToString()));
                    }
                }
                else
                {
                    // In format mode the token is doubled: "took {{Elapsed}} for {0}" becomes
                    // "took 00:00:01.2345678 for {0}" before m_args fill {0}.
                    if (m_traceSource != null)
                    {
                        if ((m_traceSource.Switch.Level & (SourceLevels.Verbose & ~SourceLevels.Information)) != 0)
                            m_traceSource.TraceEvent(TraceEventType.Verbose, 0, m_message.Replace("{{Elapsed}}", Elapsed.ToString()), m_args);
                    }
                    else
                    {
                        Trace.TraceInformation(m_message.Replace("{{Elapsed}}", Elapsed.ToString()), m_args);
                    }
                }
            }
        }

        /// <summary>
        /// Hides Stopwatch.Restart to return this for chaining; it applies only through a
        /// TraceSourceStopwatch-typed reference.
        /// </summary>
        public new TraceSourceStopwatch Restart()
        {
            Reset();
            Start();

            return this;
        }

        /// <summary>
        /// Clearing the action and message makes both branches in Dispose skip, so a cancelled
        /// stopwatch traces nothing.
        /// </summary>
        public void Cancel()
        {
            m_postStopAction = null;
            m_message = null;
            m_traceSource = null;
            Stop();
        }

        public string Message { get { return m_message; } }
        public TraceSourcePostStopAction PostStopAction { get { return m_postStopAction; } }
    }
}
