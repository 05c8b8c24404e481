/*
 * A CdfProvider that writes each message to its own session and can also emit the same event into
 * a second CdfProvider's session. Assigning ReplicateToProvider subscribes to that target's
 * capture-change event. The handler keeps m_replicateTo set to the target while the target reports
 * capturing, and null once it reports that capture stopped. Each Trace method maps its kind to a
 * category/severity pair and calls ReplicatingWrite. ReplicatingWrite builds one stack buffer,
 * writes it to this provider's session, and, when m_replicateTo is set, sends it again with the
 * target's MOF fields. Dispose clears the target, which also removes the subscription.
 */
using System.Runtime.CompilerServices;
using static Obrotro.Diagnostics.Tracing.CdfProvider;

namespace Obrotro.Diagnostics.Tracing
{
    internal class CdfToCdfDualProvider : CdfProvider, ITraceProvider, ITraceProviderInfo, IReplicatingProvider
    {
        /// <summary>
        /// The provider ReplicatingWrite actually sends the second event to; when null, only one
        /// event is written. It is set from the target's capture state when assigned and by the
        /// capture-change handler.
        /// </summary>
        CdfProvider m_replicateTo;
        /// <summary>
        /// The configured target, whether or not it is capturing. It is also the object whose event
        /// this instance is subscribed to.
        /// </summary>
        CdfProvider m_replicateToProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="CdfToCdfDualProvider"/> class.
        /// </summary>
        public CdfToCdfDualProvider()
        {
        }

        public CdfToCdfDualProvider(string name)
            : base(name)
        {
        }

        public ITraceProvider ReplicateToProvider
        {
            get
            {
                return m_replicateToProvider;
            }
            set
            {
                // Returning early on the same reference keeps the handler from being added a
                // second time.
                if(ReferenceEquals(m_replicateToProvider, value))
                {
                    return;
                }

                if(m_replicateToProvider != null)
                {
                    // Unsubscribing stops the old target's capture events from changing this
                    // instance's m_replicateTo.
                    m_replicateToProvider.CaptureSessionChanged -= ReplicateToProvider_CaptureSessionChanged;
                }

                if(value != null)
                {
                    // The cast means only CdfProvider instances are accepted; any other
                    // ITraceProvider throws InvalidCastException.
                    m_replicateToProvider = (CdfProvider) value;
                    // The handler takes this same lock. The initial IsCapturing check and the
                    // handler's update therefore do not interleave with each other.
                    lock(m_replicateToProvider.SyncRoot)
                    {
                        m_replicateToProvider.CaptureSessionChanged += ReplicateToProvider_CaptureSessionChanged;
                        if(m_replicateToProvider.IsCapturing)
                        {
                            m_replicateTo = m_replicateToProvider;
                        }
                    }
                }
                else
                {
                    m_replicateToProvider = null;
                }
            }
        }

        /// <summary>
        /// Maps the event onto m_replicateTo: capturing true selects the target, false sets null.
        /// The outer null check covers a target that has already been cleared.
        /// </summary>
        private void ReplicateToProvider_CaptureSessionChanged(object sender, CdfCaptureChangedEventArgs e)
        {
            if(m_replicateToProvider != null)
            {
                lock(m_replicateToProvider.SyncRoot)
                {
                    m_replicateTo = e.IsCapturing ? m_replicateToProvider : null;
                }
            }
        }

        /// <summary>
        /// CdfProvider Dispose(bool disposing) executes in two distinct scenarios.
        ///
        /// If disposing equals true, the method has been called directly or indirectly by a user's code. Managed
        /// and unmanaged resources can be disposed.
        ///
        /// If disposing equals false, the method has been called by the runtime from inside the
        /// finalizer and you should not reference other objects. Only unmanaged resources can be disposed.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Managed state is touched only on the explicit-dispose path. The IsDisposed check
            // stops a second Dispose from repeating the teardown. The base class is called on both
            // paths.
            if(disposing)
            {
                lock(SyncRoot)
                {
                    if(!IsDisposed)
                    {
                        // Going through the setter rather than the field runs its unsubscribe
                        // step.
                        ReplicateToProvider = null;
                    }
                }
            }
            base.Dispose(disposing);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string message)
        {
            // Verbose maps to flag 1024 and severity 6. Each Trace method pairs a
            // CdfProviderCategories constant with the same-named CdfProviderSeverities constant.
            ReplicatingWrite(CdfProviderCategories.Verbose, CdfProviderSeverities.Verbose, message);
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string format, params object[] args)
        {
            ReplicatingWrite(CdfProviderCategories.Verbose, CdfProviderSeverities.Verbose, string.Format(null, format, args));
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string message)
        {
            ReplicatingWrite(CdfProviderCategories.Information, CdfProviderSeverities.Information, message);
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string format, params object[] args)
        {

            ReplicatingWrite(CdfProviderCategories.Information, CdfProviderSeverities.Information, string.Format(null, format, args));
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string message)
        {
            ReplicatingWrite(CdfProviderCategories.Warning, CdfProviderSeverities.Warning, message);
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string format, params object[] args)
        {
            ReplicatingWrite(CdfProviderCategories.Warning, CdfProviderSeverities.Warning, string.Format(null, format, args));
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string message)
        {
            ReplicatingWrite(CdfProviderCategories.Error, CdfProviderSeverities.Error, message);
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string format, params object[] args)
        {
            ReplicatingWrite(CdfProviderCategories.Error, CdfProviderSeverities.Error, string.Format(null, format, args));
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit([CallerMemberName] string message = "")
        {
            // With no argument, the compiler supplies the calling member's name, which is written
            // with flag 8 and severity 8.
            ReplicatingWrite(CdfProviderCategories.EntryExit, CdfProviderSeverities.EntryExit, message);
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit(string format, params object[] args)
        {
            ReplicatingWrite(CdfProviderCategories.EntryExit, CdfProviderSeverities.EntryExit, string.Format(null, format, args));
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string message)
        {
            ReplicatingWrite(CdfProviderCategories.Performance, CdfProviderSeverities.Performance, message);
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string format, params object[] args)
        {
            ReplicatingWrite(CdfProviderCategories.Performance, CdfProviderSeverities.Performance, string.Format(null, format, args));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public unsafe void ReplicatingWrite(int flag, int level, string message)
        {
            // Lives on the stack, so every pointer stored in it only needs to stay valid for the
            // duration of this call.
            NativeMethods.TRACE_BUFFER buffer;
            buffer.Header = m_traceHeader;
            buffer.MofField0 = m_mofField0;
            buffer.MofField1 = m_mofField1;
            buffer.MofField2.Length = 4;
            // Points at the flag and level parameters themselves, 4 bytes each, which stay in
            // place until the method returns.
            buffer.MofField2.DataPtr = (ulong) &flag;
            buffer.MofField3.Length = 4;
            buffer.MofField3.DataPtr = (ulong) &level;
            // The length is in bytes of UTF-16 text plus its terminating null character. For
            // example, "abc" gives (3 + 1) * 2 = 8.
            buffer.MofField4.Length = (uint) ((message.Length + 1) * 2); // Null terminated.

            // Pinning keeps the garbage collector from moving the string while native code reads
            // it through DataPtr.
            fixed(char* p = message)
            {
                buffer.MofField4.DataPtr = (ulong)p;
                // The first event always goes to this provider's own session handle.
                NativeMethods.TraceEvent(m_sessionHandle, (void*) &buffer);
                if(m_replicateTo != null)
                {
                    // Only MofField0 and MofField1 are swapped for the target's values. The header
                    // and the flag, level and message fields are reused unchanged for the second
                    // TraceEvent.
                    buffer.MofField0 = m_replicateTo.m_mofField0;
                    buffer.MofField1 = m_replicateTo.m_mofField1;
                    NativeMethods.TraceEvent(m_replicateTo.m_sessionHandle, (void*) &buffer );
                }
            }
        }
    }
}
