using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// Defines shared methods used by <see cref="TraceProviderStopwatch"/> and
    /// <see cref="InMemoryStopwatch"/> for tracking code performance.
    /// </summary>
    public abstract class PerformanceTracker : Stopwatch, IDisposable
    {
        /// <summary>
        /// Stores the <see cref="ITraceProvider"/> instance used to log performance data.
        /// </summary>
        internal ITraceProvider m_provider;

        /// <summary>
        /// Stores the message that will be sent to the <see cref="ITraceProvider" />
        /// upon disposal.
        /// </summary>
        internal string m_message;

        /// <summary>
        /// Stores the <code>args</code> sent to the
        /// <see cref="ITraceProvider.TracePerformance(string, object[])">ITraceProvider.TracePerformance(string, object[])</see>
        /// method upon disposal.
        /// </summary>
        internal object[] m_args;

        /// <summary>
        /// Stores the function whose string result will be sent to
        /// the <see cref="ITraceProvider" /> upon disposal.
        /// </summary>
        internal PostStopAction m_postStopAction;

        /// <summary>
        /// Initializes a new <see cref="PerformanceTracker"/> class.
        /// </summary>
        /// <param name="traceProvider">The tracing method supplied by the module
        /// for which to asynchronously track and log performance metrics.</param>
        /// <param name="message">The message text to be used when logging performance
        /// metrics.</param>
        /// <remarks>
        /// This will start the internal <see cref="System.Diagnostics.Stopwatch"/> and register
        /// a delegate for logging purposes using the <code>using()</code> pattern.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal PerformanceTracker(ITraceProvider traceProvider, string message)
        {
            m_provider = traceProvider;
            m_message = message;
            // Timing starts in the constructor, so the measured span begins when the tracker is
            // created.
            Start();
        }

        /// <summary>Initializes a new <see cref="PerformanceTracker"/> class.</summary>
        /// <param name="traceProvider">The tracing method supplied by the module
        /// for which to track and log performance metrics.</param>
        /// <param name="format">The message format to be used when logging
        /// performance metrics.</param>
        /// <param name="args">The array of objects to pass to the tracing method.</param>
        /// <remarks>
        /// This will start the internal <see cref="System.Diagnostics.Stopwatch"/> and register
        /// a delegate for logging purposes using the <code>using()</code> pattern.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal PerformanceTracker(ITraceProvider traceProvider, string format, params object[] args)
        {
            m_provider = traceProvider;
            m_message = format;
            m_args = args;
            // The format arguments are kept by reference and read only on disposal, so changes to
            // the array before then show up in the logged text.
            Start();
        }

        /// <summary>Initializes a new <see cref="PerformanceTracker"/> class.</summary>
        /// <param name="traceProvider">The tracing method supplied by the module
        /// for which to asynchronously track and log performance metrics.</param>
        /// <param name="postStopAction">The post-stop delegate function that returns
        /// the message to be logged.</param>
        /// <remarks>
        /// This will start the internal <see cref="System.Diagnostics.Stopwatch"/> and register
        /// a delegate for logging purposes using the <code>using()</code> pattern.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal PerformanceTracker(ITraceProvider traceProvider, PostStopAction postStopAction)
        {
            m_provider = traceProvider;
            m_postStopAction = postStopAction;
            Start();
        }

        /// <summary>
        /// Resets the stopwatch and immediately restarts it (by calling <code><see cref="System.Diagnostics.Stopwatch.Start()">Start()</see></code>
        /// again).
        /// </summary>
        /// <returns>This instance.</returns>
        public PerformanceTracker Restart()
        {
            // Reset stops the stopwatch as well, so Start is needed to keep timing.
            Reset();
            Start();
            return this;
        }

        /// <summary>
        /// Cancels this <see cref="PerformanceTracker"/> instance from recording and logging current performance
        /// state.
        /// </summary>
        /// <remarks>Use this method if you are using <code>using</code> statement with {Elapsed} or PostStopAction and you
        /// want to abort recording and logging performance results at all. Nothing will be logged to the backing
        /// <see cref="ITraceProvider"/> upon disposal.<br/>
        /// <code>
        ///using (var performance = TraceHelper.TracePerformance("Our test performed with elapsed {{Elapsed}}."))
        ///{
        ///    if (shortCircuitIfTimeoutOrError())
        ///    {
        ///        performance.Cancel();
        ///        return;
        ///    }
        ///    // main work...
        ///}
        /// </code>
        /// </remarks>
        public void Cancel()
        {
            // Clearing the action and the message makes both Dispose branches skip logging. The
            // provider is cleared too, so no stale reference is kept.
            m_postStopAction = null;
            m_message = null;
            m_provider = null;
            Stop();
        }

        /// <summary>
        /// Consumers can use this method to retrieve the current message that is to be sent to
        /// the tracing provider upon disposal.
        /// </summary>
        public string Message
        {
            get
            {
                return m_message;
            }
        }

        /// <summary>
        /// Consumers can use this method to retrieve the post-stop action whose result is to be sent to
        /// the tracing provider upon disposal.
        /// </summary>
        public PostStopAction PostStopAction
        {
            get
            {
                return m_postStopAction;
            }
        }

        void IDisposable.Dispose()
        {
            // Disposing through the base IDisposable only stops the timer and logs nothing.
            // Logging happens only through the public Dispose of a derived class, which a using
            // block binds to when the variable has the derived static type.
            Stop();
        }

    }

    /// <summary>
    /// Provides information about the application performance to an instance of <see cref="ITraceProvider"/>.<br/>
    /// Refrain from using message strings constants such as "Performance"...
    /// </summary>
    public sealed class TraceProviderStopwatch : PerformanceTracker, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TraceProviderStopwatch"/> class.
        /// </summary>
        /// <param name="traceProvider">The tracing method supplied by the module
        /// for which to asynchronously track and log performance metrics.</param>
        /// <param name="message">The message text to be used when logging
        /// performance metrics.</param>
        /// <remarks>
        /// This will start the internal <see cref="System.Diagnostics.Stopwatch"/> and register
        /// a delegate for logging purposes using the <code>using()</code> pattern.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal TraceProviderStopwatch(ITraceProvider traceProvider, string message)
            : base(traceProvider, message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceProviderStopwatch"/> class.
        /// </summary>
        /// <param name="traceProvider">The tracing method supplied by the module
        /// for which to asynchronously track and log performance metrics.</param>
        /// <param name="format">The message format to be used when logging
        /// performance metrics.</param>
        /// <param name="args">The array of objects to pass to the tracing method.</param>
        /// <remarks>
        /// This will start the internal <see cref="System.Diagnostics.Stopwatch"/> and register
        /// a delegate for logging purposes using the <code>using()</code> pattern.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal TraceProviderStopwatch(ITraceProvider traceProvider, string format, params object[] args)
            : base(traceProvider, format, args)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceProviderStopwatch"/> class.
        /// </summary>
        /// <param name="traceProvider">The tracing method supplied by the module
        /// for which to asynchronously track and log performance metrics.</param>
        /// <param name="postStopAction">The post-stop delegate function that returns
        /// the message to be logged.</param>
        /// <remarks>
        /// This will start the internal <see cref="System.Diagnostics.Stopwatch"/> and register
        /// a delegate for logging purposes using the <code>using()</code> pattern.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal TraceProviderStopwatch(ITraceProvider traceProvider, PostStopAction postStopAction)
            : base(traceProvider, postStopAction)
        {
        }

        /// <summary>
        /// Implements the <see cref="IDisposable"/> interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Dispose()
        {
            Stop();
            // A post-stop action takes precedence over a message. It runs after Stop, so Elapsed
            // is final, and returning null suppresses the record.
            if (m_postStopAction != null)
            {
                string message = m_postStopAction(this);
                if (message != null)
                {
                    m_provider.TracePerformance(message);
                }
            }
            else if (m_message != null)
            {
                if (m_args == null)
                {
                    // Without arguments the placeholder is "{Elapsed}", replaced literally.
                    m_provider.TracePerformance(m_message.Replace("{Elapsed}", Elapsed.ToString()));
                }
                else
                {
                    // With arguments the message is later used as a format string, so the
                    // placeholder is the escaped "{{Elapsed}}". The single-brace form would be
                    // taken as a format item.
                    m_provider.TracePerformance(m_message.Replace("{{Elapsed}}", Elapsed.ToString()), m_args);
                }
            }
        }
    }

    /// <summary>
    /// Provides information regarding the performance of an application to a variant of <see cref="ITraceProvider"/>.<para>
    /// Refrain from using message string constants such as "Performance"...
    /// </para></summary>
    public sealed class InMemoryStopwatch : PerformanceTracker, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InMemoryStopwatch"/> class.
        /// </summary>
        /// <param name="traceProvider">The tracing method supplied by the module
        /// for which to asynchronously track and log performance metrics.</param>
        /// <param name="message">The message text to be used when logging
        /// performance metrics.</param>
        /// <remarks>
        /// This will start the internal <see cref="System.Diagnostics.Stopwatch"/> and register
        /// a delegate for logging purposes using the <code>using()</code> pattern.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal InMemoryStopwatch(ITraceProvider traceProvider, string message)
            : base(traceProvider, message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InMemoryStopwatch"/> class.
        /// </summary>
        /// <param name="traceProvider">The tracing method supplied by the module
        /// for which to asynchronously track and log performance metrics.</param>
        /// <param name="format">The message format to be used when logging
        /// performance metrics.</param>
        /// <param name="args">The array of objects to pass to the tracing method.</param>
        /// <remarks>
        /// This will start the internal <see cref="System.Diagnostics.Stopwatch"/> and register
        /// a delegate for logging purposes using the <code>using()</code> pattern.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal InMemoryStopwatch(ITraceProvider traceProvider, string format, params object[] args)
            : base(traceProvider, format, args)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InMemoryStopwatch"/> class.
        /// </summary>
        /// <param name="traceProvider">The tracing method supplied by the module
        /// for which to asynchronously track and log performance metrics.</param>
        /// <param name="postStopAction">The post-stop delegate function that returns
        /// the message to be logged.</param>
        /// <remarks>
        /// This will start the internal <see cref="System.Diagnostics.Stopwatch"/> and register
        /// a delegate for logging purposes using the <code>using()</code> pattern.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal InMemoryStopwatch(ITraceProvider traceProvider, PostStopAction postStopAction)
            : base(traceProvider, postStopAction)
        {
        }

        /// <summary>
        /// Implements the <see cref="IDisposable"/> interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Dispose()
        {
            Stop();
            if (m_postStopAction != null)
            {
                string message = m_postStopAction(this);
                if (message != null)
                {
                    InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                    // The slot is incremented atomically and wrapped modulo the buffer size, so
                    // the buffer is a ring and old records are overwritten. The first record goes
                    // to slot 1. This path writes to the buffer even when in-memory tracing is
                    // off.
                    buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(m_provider, TraceCategory.Performance, message, null);
                }
            }
            else if (m_message != null)
            {
                if (m_args == null)
                {
                    InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                    buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(m_provider, TraceCategory.Performance, m_message.Replace("{Elapsed}", Elapsed.ToString()), null);
                }
                else
                {
                    InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                    // The format is stored with its arguments, unformatted, so Elapsed is baked in
                    // now while the arguments are formatted later.
                    buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(m_provider, TraceCategory.Performance, m_message.Replace("{{Elapsed}}", Elapsed.ToString()), m_args);
                }
            }
        }
    }
}
