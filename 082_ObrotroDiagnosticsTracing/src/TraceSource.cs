using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Threading;
namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// Bridge class to tightly integrate interoperable <code>TraceSource</code> into Obrotro-style tracing
    /// providers. 
    /// </summary>
    public class TraceSource : System.Diagnostics.TraceSource, ITraceProviderInfo
    {
        /// <summary>
        /// Name of the module.
        /// </summary>
        public string ModuleName
        {
            get
            {
                return Name;
            }
        }

        /// <summary>
        /// Returns GUID of the module (if bound to a Obrotro-style <code>CtxTraceListener</code>) or a generated GUID from
        /// the module name.
        /// </summary>
        public string ModuleGuid
        {
            get
            {
                // The GUID comes from the first CtxTraceListener attached. Without one, a
                // name-derived GUID is computed on every call.
                foreach (TraceListener listener in Listeners)
                {
                    CtxTraceListener galretiaListener = listener as CtxTraceListener;
                    if (galretiaListener != null)
                    {
                        return galretiaListener.ModuleGuid;
                    }
                }
                return Rfc4122.GenerateGuidFromName(Name).ToString();
            }
        }

        private TraceCategoryIds m_categoryFilter = TraceCategoryIds.All;

        [HostProtection(SecurityAction.LinkDemand, UI = true)]
        [HostProtection(SecurityAction.LinkDemand, ExternalProcessMgmt = true, SelfAffectingProcessMgmt = true)]
        [HostProtection(SecurityAction.LinkDemand, Synchronization = true, ExternalThreading = true)]
        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        public TraceSource(string name) : base(name)
        {
            Init();
        }

        [HostProtection(SecurityAction.LinkDemand, UI = true)]
        [HostProtection(SecurityAction.LinkDemand, ExternalProcessMgmt = true, SelfAffectingProcessMgmt = true)]
        [HostProtection(SecurityAction.LinkDemand, Synchronization = true, ExternalThreading = true)]
        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        public TraceSource(string name, SourceLevels defaultLevel) : base(name, defaultLevel)
        {
            Init();
        }

        private void Init()
        {
            // SourceLevels bits are reused directly as category bits, which assumes the two enums
            // share values.
            m_categoryFilter = (TraceCategoryIds)Switch.Level;
            foreach (TraceListener listener in Listeners)
            {
                CtxTraceListener galretiaListener = listener as CtxTraceListener;
                if (galretiaListener != null)
                {
                    // Only listeners attached at construction receive the callback. Listeners
                    // added later do not update m_categoryFilter.
                    galretiaListener.SetChangeCategoryFilterCallback(new ChangeCategoryFilter(ChangeCategoryFilter));
                }
            }
        }

        private void ChangeCategoryFilter(ITraceProvider provider, TraceCategoryIds categoryFilter)
        {
            // The new filter is the intersection with the switch level, so a listener cannot
            // enable a category that the switch turns off.
            m_categoryFilter = (TraceCategoryIds)((int)Switch.Level & (int)categoryFilter);
            if ((Switch.Level & SourceLevels.Critical) != 0)
            {
                // A Critical switch level always enables Error, even when the requested filter
                // excludes it.
                m_categoryFilter |= TraceCategoryIds.Error;
            }
            // In-memory capture follows whether the requested filter is non-empty, regardless of
            // the switch.
            InMemoryTracing.SetTraceInMemory(provider, categoryFilter != TraceCategoryIds.None);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("TRACE")]
        public void TraceVerbose(string message)
        {
            // A category that passes the filter goes to the listeners only. Only filtered-out
            // calls reach the in-memory ring buffer, and only while it is on.
            if ((m_categoryFilter & TraceCategoryIds.Verbose) != 0)
            {
                TraceEvent(TraceEventType.Verbose, 0, message);
                return;
            }
            if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(this, TraceCategory.Verbose, message, null);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("TRACE")]
        public void TraceVerbose(string format, params object[] arguments)
        {
            if ((m_categoryFilter & TraceCategoryIds.Verbose) != 0)
            {
                TraceEvent(TraceEventType.Verbose, 0, format, arguments);
                return;
            }
            if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                // Format and arguments are stored unformatted, so objects in the arguments are
                // read later, when the buffer is dumped.
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(this, TraceCategory.Verbose, format, arguments);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("TRACE")]
        public void TraceInformation(string message)
        {
            if ((m_categoryFilter & TraceCategoryIds.Information) != 0)
            {
                TraceEvent(TraceEventType.Information, 0, message);
                return;
            }
            if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(this, TraceCategory.Information, message, null);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("TRACE")]
        public void TraceInformation(string format, params object[] arguments)
        {
            if ((m_categoryFilter & TraceCategoryIds.Information) != 0)
            {
                TraceEvent(TraceEventType.Information, 0, format, arguments);
                return;
            }
            if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(this, TraceCategory.Information, format, arguments);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("TRACE")]
        public void TraceWarning(string message)
        {
            if ((m_categoryFilter & TraceCategoryIds.Warning) != 0)
            {
                TraceEvent(TraceEventType.Warning, 0, message);
                return;
            }
            if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(this, TraceCategory.Warning, message, null);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("TRACE")]
        public void TraceWarning(string format, params object[] arguments)
        {
            if ((m_categoryFilter & TraceCategoryIds.Warning) != 0)
            {
                TraceEvent(TraceEventType.Warning, 0, format, arguments);
                return;
            }
            if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(this, TraceCategory.Warning, format, arguments);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("TRACE")]
        public void TraceError(string message)
        {
            if ((m_categoryFilter & TraceCategoryIds.Error) != 0)
            {
                TraceEvent(TraceEventType.Error, 0, message);
                return;
            }
            if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(this, TraceCategory.Error, message, null);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("TRACE")]
        public void TraceError(string format, params object[] arguments)
        {
            if ((m_categoryFilter & TraceCategoryIds.Error) != 0)
            {
                TraceEvent(TraceEventType.Error, 0, format, arguments);
                return;
            }
            if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(this, TraceCategory.Error, format, arguments);
            }
        }

        /// <summary>
        /// Entry/exit tracing functionality. Returns a <see cref="TraceSourceEntryExit"/> object that traces
        /// when entering the code block and again when it is disposed.
        /// </summary>
        /// <param name="message">Default message text, the caller's member name if omitted</param>
        /// <returns>The instance of an entry/exit tracing class, or <code>null</code> if verbose tracing is off. Declaration with <code>using (msg)</code> or <code>finally { msg.Dispose(); }</code></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TraceSourceEntryExit TraceEntryExit([CallerMemberName] string message = "")
        {
            // The result is null when verbose tracing is off. A using block accepts null, but
            // direct calls on the result do not.
            return (m_categoryFilter & TraceCategoryIds.Verbose) == 0 ? null : new TraceSourceEntryExit(this, message);
        }

        /// <summary>
        /// Entry/exit tracing functionality. Returns a <see cref="TraceSourceEntryExit"/> object that traces
        /// when entering the code block and again when it is disposed.
        /// </summary>
        /// <param name="format">Message text format</param>
        /// <param name="arguments">Message text format arguments</param>
        /// <returns>The instance of an entry/exit tracing class, or <code>null</code> if verbose tracing is off. Declaration with <code>using (msg)</code> or <code>finally { msg.Dispose(); }</code></returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TraceSourceEntryExit TraceEntryExit(string format, params object[] arguments)
        {
            return (m_categoryFilter & TraceCategoryIds.Verbose) == 0 ? null : new TraceSourceEntryExit(this, format, arguments);
        }

        /// <summary>
        /// Performance tracing functionality, to be embedded in C# <code>using (...stopwatch) { }</code> blocks.<br/>
        /// Returns <code>null</code> if verbose tracing is off.
        /// </summary>
        /// <param name="message">Default message text with {Elapsed} placeholders</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TraceSourceStopwatch TracePerformance(string message)
        {
            // Performance tracing depends on the Verbose bit. There is no separate performance
            // category here.
            return (m_categoryFilter & TraceCategoryIds.Verbose) == 0 ? null : new TraceSourceStopwatch(this, message);
        }

        /// <summary>
        /// Performance tracing functionality, to be embedded in C# <code>using (...stopwatch) { }</code> blocks.<br/>
        /// Returns <code>null</code> if verbose tracing is off.
        /// </summary>
        /// <param name="format">Message format with {Elapsed} placeholders and callers text</param>
        /// <param name="arguments">Message text format arguments</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TraceSourceStopwatch TracePerformance(string format, params object[] arguments)
        {
            return (m_categoryFilter & TraceCategoryIds.Verbose) == 0 ? null : new TraceSourceStopwatch(this, format, arguments);
        }

        /// <summary>
        /// Performance tracing functionality, to be embedded in C# <code>using (...stopwatch) { }</code> blocks.<br/>
        /// The message is the result of the parameter function, called when the stop watch is disposed.
        /// Returns <code>null</code> if verbose tracing is off.
        /// </summary>
        /// <param name="postStopAction">Function to generate the trace message string after the operation is over</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public TraceSourceStopwatch TracePerformance(TraceSourcePostStopAction postStopAction)
        {
            return (m_categoryFilter & TraceCategoryIds.Verbose) == 0 ? null : new TraceSourceStopwatch(this, postStopAction);
        }
    }
}
