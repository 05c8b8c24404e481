/*
 * Disposable scope that traces "Enter: " plus a message when constructed and "Exit: " plus the
 * same message when disposed, for use around a using block. With a TraceSource it emits Verbose
 * events only when the switch enables Verbose. With a null source it writes through
 * Trace.TraceInformation, with no level check.
 */
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace Obrotro.Diagnostics.Tracing
{
    public sealed class TraceSourceEntryExit : IDisposable
    {
        private TraceSource m_traceSource;
        private string m_message;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TraceSourceEntryExit(TraceSource traceSource, [CallerMemberName] string message = "")
        {
            m_traceSource = traceSource;
            m_message = message;
            Trace("Enter: ");
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TraceSourceEntryExit(TraceSource traceSource, string format, params object[] args)
        {
            m_traceSource = traceSource;
            // Formatted once here, so the Enter and Exit lines carry identical text.
            m_message = String.Format(null, format, args);
            Trace("Enter: ");
        }

        public void Dispose()
        {
            Trace("Exit: ");
        }

        public string Message { get { return m_message; } }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void Trace(string prefix)
        {
            if (m_traceSource != null)
            {
                // Verbose (31) minus Information (15) leaves bit 16, so a switch at Information
                // (15) or lower suppresses both lines.
                if ((m_traceSource.Switch.Level & (SourceLevels.Verbose & ~SourceLevels.Information)) != 0)
                    m_traceSource.TraceEvent(TraceEventType.Verbose, 0, prefix + m_message);
            }
            else
            {
                System.Diagnostics.Trace.TraceInformation(prefix + m_message);
            }
        }
    }
}
