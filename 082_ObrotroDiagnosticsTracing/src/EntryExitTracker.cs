using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// This class template provides a facility to log method entry, exit markers.
    /// </summary>
    /// <threadsafety static="false" instance="false"/>
    /// <seealso cref="DebugTraceModule&lt;TInstaller&gt;"/>
    public abstract class EntryExitTracker : IDisposable
    {
        /// <summary>
        /// For internal use only.
        /// </summary>
        internal ITraceProvider m_provider;

        /// <summary>
        /// For internal use only.
        /// </summary>
        internal string m_message;

        /// <summary>
        /// For internal use only.<br />
        /// Constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal EntryExitTracker(ITraceProvider traceProvider, [CallerMemberName]string message = "")
        {
            // The provider may be null; this constructor does not check it.
            m_provider = traceProvider;
            m_message = message;
        }

        /// <summary>
        /// For internal use only.<br />
        /// Constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal EntryExitTracker(ITraceProvider traceProvider, string format, params object[] args)
        {
            m_provider = traceProvider;
            // The message is formatted eagerly, so a bad format string throws here, when the
            // tracker is created.
            m_message = string.Format(null, format, args);
        }

        /// <summary>
        /// <b>Internal use only:</b><br />
        /// Gets the message which is used for both entry and exit logging.
        /// </summary>
        public string Message
        {
            get
            {
                return m_message;
            }
        }

        /// <summary>
        /// <b>Internal use only:</b><br />
        /// Called the end of disposing process.
        /// </summary>
        void IDisposable.Dispose()
        {
        }
    }
}
