using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// <para>
    /// This class provides a facility to log a method enty and exit marker
    /// on a call side.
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
    public sealed class TraceProviderEntryExit : EntryExitTracker, IDisposable
    {
        /// <summary>
        /// <b>Internal use only:</b><br />
        /// Sets up a trace exit track point for dispose.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal TraceProviderEntryExit(ITraceProvider traceProvider, [CallerMemberName]string message = "")
            : base(traceProvider, message)
        {
        }

        /// <summary>
        /// <b>Internal use only:</b><br />
        /// Logs a trace forced exit / Immediately logs the pairing trace exit for succeeded entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Dispose()
        {
            // Writes directly to the provider with no check against the category filter.
            m_provider.TraceEntryExit("Exit: " + m_message);
        }
    }
}
