using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// <para>
    /// This class provides a facility to trace entry and exit markers without any complicated computation.
    /// </para>
    /// <para>
    /// <b>Note</b> that this class remains public only for those who wants to write customized logging implementation,
    /// and it is totally a utility class to make their hand easier, so feel free to use other than this class
    /// for trace providing purpose.
    /// </para>
    /// </summary>
    /// <threadsafety static="false" instance="false"/>
    /// <seealso cref="DebugTraceModule"/>
    /// <seealso cref="DebugTraceModuleInstaller"/>
    /// <seealso cref="TraceProviderEntryExit"/>
    /// <seealso cref="ITraceProvider"/>
    public sealed class InMemoryEntryExit : EntryExitTracker, IDisposable
    {
        /// <summary>
        /// <b>Internal use only:</b><br />
        /// "Logs a trace entry in-memory / Sets up a trace exit track point for dispose" constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal InMemoryEntryExit(ITraceProvider traceProvider, [CallerMemberName]string message = "")
            : base(traceProvider, message)
        {
            // The entry record is written as soon as the tracker is constructed, using the same
            // wrapping slot scheme as DebugTraceModule.
            var buffer = InMemoryTracing.s_buffer;
            buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                m_provider,
                TraceCategory.EntryExit,
                "Enter: " + m_message,
                null
                );
        }

        /// <summary>
        /// <b>Internal use only:</b><br />
        /// "Logs a trace entry in-memory / Sets up a trace exit track point for dispose" constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal InMemoryEntryExit(ITraceProvider traceProvider, string format, params object[] args)
            : base(traceProvider, format, args)
        {
            // The message is already formatted by the base constructor, so the record is stored
            // with null args.
            var buffer = InMemoryTracing.s_buffer;
            buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                m_provider,
                TraceCategory.EntryExit,
                "Enter: " + m_message,
                null
                );
        }

        /// <summary>
        /// <b>Internal use only:</b><br />
        /// Logs a trace forced exit / Immediately logs the pairing trace exit for succeeded entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Dispose()
        {
            // The exit record goes into the same ring as the entry; if enough records come in
            // between, they can overwrite the entry.
            var buffer = InMemoryTracing.s_buffer;
            buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                m_provider,
                TraceCategory.EntryExit,
                "Exit: " + m_message,
                null
                );
        }
    }
}
