using System.Runtime.CompilerServices;
using static Obrotro.Diagnostics.Tracing.CdfProvider;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// Writes to its own trace session and then hands the message to any other provider through its
    /// public trace methods.
    /// </summary>
    internal class CdfToOtherDualProvider : CdfProvider, ITraceProvider, ITraceProviderInfo, IReplicatingProvider
    {
        /// <summary>
        /// Any ITraceProvider is accepted; nothing subscribes to it and it receives every message
        /// regardless of its capture state.
        /// </summary>
        ITraceProvider m_replicateToProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="CdfToOtherDualProvider"/> class.
        /// </summary>
        public CdfToOtherDualProvider()
        {
        }

        public CdfToOtherDualProvider(string name)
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
                // Setting the same provider again is a no-op.
                if(ReferenceEquals(m_replicateToProvider, value))
                {
                    return;
                }

                m_replicateToProvider = value;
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
            if(disposing)
            {
                lock(SyncRoot)
                {
                    if(!IsDisposed)
                    {
                        // Clearing the reference stops forwarding once the base class has released
                        // its session.
                        ReplicateToProvider = null;
                    }
                }
            }
            // Called for both disposing values so the base class can always release its native
            // state.
            base.Dispose(disposing);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string message)
        {
            // The native write happens first, so an exception from the second provider never loses
            // the local event.
            Write(CdfProviderCategories.Verbose, CdfProviderSeverities.Verbose, message);
            if(m_replicateToProvider!=null)
            {
                m_replicateToProvider.TraceVerbose(message);
            }
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceVerbose(string format, params object[] args)
        {
            // The message is formatted once and the same string goes to both providers, so args
            // are not formatted twice.
            string message = string.Format(null, format, args);
            Write(CdfProviderCategories.Verbose, CdfProviderSeverities.Verbose, message);
            if(m_replicateToProvider!=null)
            {
                m_replicateToProvider.TraceVerbose(message);
            }
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string message)
        {
            Write(CdfProviderCategories.Information, CdfProviderSeverities.Information, message);
            if(m_replicateToProvider!=null)
            {
                m_replicateToProvider.TraceInformation(message);
            }
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceInformation(string format, params object[] args)
        {
            string message = string.Format(null, format, args);
            Write(CdfProviderCategories.Information, CdfProviderSeverities.Information, message);
            if(m_replicateToProvider!=null)
            {
                m_replicateToProvider.TraceInformation(message);
            }
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string message)
        {
            Write(CdfProviderCategories.Warning, CdfProviderSeverities.Warning, message);
            if(m_replicateToProvider!=null)
            {
                m_replicateToProvider.TraceWarning(message);
            }
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceWarning(string format, params object[] args)
        {
            string message = string.Format(null, format, args);
            Write(CdfProviderCategories.Warning, CdfProviderSeverities.Warning, message);
            if(m_replicateToProvider!=null)
            {
                m_replicateToProvider.TraceWarning(message);
            }
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string message)
        {
            Write(CdfProviderCategories.Error, CdfProviderSeverities.Error, message);
            if(m_replicateToProvider!=null)
            {
                m_replicateToProvider.TraceError(message);
            }
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceError(string format, params object[] args)
        {
            string message = string.Format(null, format, args);
            Write(CdfProviderCategories.Error, CdfProviderSeverities.Error, message);
            if(m_replicateToProvider!=null)
            {
                m_replicateToProvider.TraceError(message);
            }
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit([CallerMemberName] string message = "" /* string.Empty does not inline, https://github.com/dotnet/coreclr/pull/2163 */)
        {
            Write(CdfProviderCategories.EntryExit, CdfProviderSeverities.EntryExit, message);
            if(m_replicateToProvider!=null)
            {
                m_replicateToProvider.TraceEntryExit(message);
            }
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TraceEntryExit(string format, params object[] args)
        {
            string message = string.Format(null, format, args);
            Write(CdfProviderCategories.EntryExit, CdfProviderSeverities.EntryExit, message);
            if(m_replicateToProvider!=null)
            {
                m_replicateToProvider.TraceEntryExit(message);
            }
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string message)
        {
            Write(CdfProviderCategories.Performance, CdfProviderSeverities.Performance, message);
            if(m_replicateToProvider!=null)
            {
                m_replicateToProvider.TracePerformance(message);
            }
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void TracePerformance(string format, params object[] args)
        {
            string message = string.Format(null, format, args);
            Write(CdfProviderCategories.Performance, CdfProviderSeverities.Performance, message);
            if(m_replicateToProvider!=null)
            {
                m_replicateToProvider.TracePerformance(message);
            }
        }
    }
}
