using System;
using System.Linq;

namespace Obrotro.Diagnostics.Tracing
{
    using System.Configuration;
    using System.Runtime.CompilerServices;
    using System.Threading;

    /// <summary>
    /// Defines a common trace module pattern.
    /// </summary>
    /// <typeparam name="TInstaller">Type of the trace module installer.</typeparam>
    /// <remarks>
    /// Most applications exhibit a dominant tracing scenario and benefit from simplified
    /// trace handling. These applications are normally implemented as executables or plug-ins that
    /// result in the creation of a single application domain per process. While trace providers
    /// are quite manageable and able to support even more complex tracing scenarios, substantial
    /// benefits can be realized if we streamline tracing to meet the simple needs of these simple
    /// applications. <see cref="TraceModule{TInstaller}"/> defines a common pattern that helps to
    /// simplify the use of tracing.
    /// </remarks>
    public class TraceModule<TInstaller> where TInstaller : TraceModuleInstaller
    {
        #region Events

        /// <summary>
        /// Fires when the category filter is changed by a Control Panel action.
        /// </summary>
        /// <remarks>
        /// A <see cref="CtxTraceListener"/> provider fires this event by way of its change
        /// category filter callback. If the current provider does not report changes, this event
        /// will not fire and the only way to observe a category filter change is to read the
        /// <see cref="CategoryFilter"/> property repeatedly.
        /// </remarks>
        public static event EventHandler<CategoryFilterChangedEventArgs> CategoryFilterChanged;

        #endregion

        #region Fields

        /// <summary>
        /// Starts as All, so messages pass through until a provider seeds or changes the filter.
        /// Every Trace* method tests a single bit of this value.
        /// </summary>
        private static TraceCategoryIds s_categoryFilter = TraceCategoryIds.All;
        private static ITraceProvider s_provider;
        private static string s_moduleName;
        private static string s_moduleGuid;

        #endregion

        #region Constructors

        /// <summary>
        /// Protected so a derived module class can expose these static members under its own name.
        /// There are no instance members.
        /// </summary>
        protected TraceModule()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The current active category filter.
        /// </summary>
        /// <remarks>
        /// This is the category filter in effect for this module. The trace module manages
        /// this setting internally and updates it whenever the provider reports a change.
        /// <b>Note</b>: The purpose of this property is to give the
        /// application an opportunity to call expensive tracing. If the application calls expensive
        /// tracing without testing this first the application may end up incurring the overhead of
        /// evaluating parameters and not actually ending up with the trace output.
        /// </remarks>
        public static TraceCategoryIds CategoryFilter => s_categoryFilter;

        /// <summary>
        /// Active <see cref="ITraceProvider"/> used to emit messages.
        /// </summary>
        /// <remarks>
        /// This is the active trace provider used by the calling module. Initially the trace
        /// provider is created for the module installer type. A client may set the provider to an
        /// arbitrary provider instance by setting this property. Setting the property to
        /// <see langword="null"/> restores a default provider for the module.
        /// </remarks>
        public static ITraceProvider TraceProvider
        {
            get
            {
                // The getter returns whatever was last stored. It can be a provider set by a
                // client rather than the default one.
                return s_provider;
            }
            set
            {
                if (value == null)
                {
                    // Rebuilds the default provider from the identity cached by SetProvider, not
                    // from TInstaller. InitCategoryFilter is passed again, so the new provider may
                    // reseed s_categoryFilter without raising CategoryFilterChanged.
                    ITraceProvider provider = TraceProviderFactory.CreateProvider(
                        s_moduleName,
                        s_moduleGuid,
                        InitCategoryFilter,
                        ChangeCategoryFilter);

                    // Exchange the default provider back in.
                    Interlocked.Exchange(ref s_provider, provider);
                }
                else
                {
                    // Remove any event being generated from the current provider before replacing.
                    if (s_provider is CtxTraceListener current)
                    {
                        // The outgoing provider is detached first so it can no longer overwrite
                        // s_categoryFilter or raise CategoryFilterChanged once it stops being the
                        // active provider.
                        current.SetChangeCategoryFilterCallback(null);
                    }

                    // Establish any event being generated from the new provider before assigning.
                    if (value is CtxTraceListener replacement)
                    {
                        // The callback is attached before the assignment below, so a filter change
                        // reported by the new provider between these two steps is not lost.
                        replacement.SetChangeCategoryFilterCallback(ChangeCategoryFilter);
                    }

                    s_provider = value;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates an <see cref="AppDomainForwarder"/> for forwarding messages across an application
        /// domain boundary.
        /// </summary>
        /// <returns>A new instance of a <see cref="AppDomainForwarder"/>.</returns>
        /// <remarks>
        /// This method creates a new <see cref="AppDomainForwarder"/> instance using the assigned
        /// <see cref="TraceProvider"/>. In the forwarding domain the <see cref="AppDomainForwarder"/>
        /// object can act with the same transparency as the assigned <see cref="ITraceProvider"/>.
        /// </remarks>
        public static ITraceProvider NewAppDomainForwarder()
        {
            // The forwarder wraps the provider that is current at this moment. A later change to
            // TraceProvider does not reach forwarders that were already created.
            return new AppDomainForwarder(s_provider);
        }

        #endregion

        #region Custom Optimization

        /// <summary>
        /// Emit a debug trace message. (This method will do nothing if the category is not enabled.)
        /// </summary>
        /// <param name="message">The message content</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [System.Diagnostics.Conditional("TRACE")]
        public static void TraceVerbose(string message)
        {
            // This check is the only gate. When the Verbose bit is clear and in-memory tracing is
            // off, the message is dropped without touching the provider.
            if ((s_categoryFilter & TraceCategoryIds.Verbose) != 0)
            {
                s_provider.TraceVerbose(message);
            }
            else if (InMemoryTracing.s_isOn)
            {
                // The buffer reference is read once into a local, so Slot and Records come from
                // the same buffer even if InMemoryTracing swaps it while this runs.
                InMemoryTracingBuffer s_buffer = InMemoryTracing.s_buffer;
                // Interlocked.Increment gives each concurrent caller a different slot number. The
                // modulo wraps it into the ring, so the oldest record is overwritten. For example,
                // with a buffer size of 256, slot 257 lands at index 1. The record holds the
                // provider, category and unformatted text, so formatting is deferred.
                s_buffer.Records[Interlocked.Increment(ref s_buffer.Slot) % InMemoryTracing.s_bufferSize].Load(s_provider, TraceCategory.Verbose, message, null);
            }
        }

        /// <summary>
        /// Emit a formatted debug trace message. (This method will do nothing if the category is not enabled.)
        /// </summary>
        /// <param name="format">A composite format used in a call to <see cref="string.Format(string, object[])"/></param>
        /// <param name="args">An object array that contains data to format.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [System.Diagnostics.Conditional("TRACE")]
        public static void TraceVerbose(string format, params object[] args)
        {
            if ((s_categoryFilter & TraceCategoryIds.Verbose) != 0)
            {
                s_provider.TraceVerbose(format, args);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer s_buffer = InMemoryTracing.s_buffer;
                // The format and args are stored unformatted, so a suppressed message costs no
                // string.Format call here.
                s_buffer.Records[Interlocked.Increment(ref s_buffer.Slot) % InMemoryTracing.s_bufferSize].Load(s_provider, TraceCategory.Verbose, format, args);
            }
        }

        /// <summary>
        /// Emit an information trace message. (This method will do nothing if the category is not enabled.)
        /// </summary>
        /// <param name="message">The message content</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [System.Diagnostics.Conditional("TRACE")]
        public static void TraceInformation(string message)
        {
            if ((s_categoryFilter & TraceCategoryIds.Information) != 0)
            {
                s_provider.TraceInformation(message);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer s_buffer = InMemoryTracing.s_buffer;
                s_buffer.Records[Interlocked.Increment(ref s_buffer.Slot) % InMemoryTracing.s_bufferSize].Load(s_provider, TraceCategory.Information, message, null);
            }
        }

        /// <summary>
        /// Emit a formatted information trace message. (This method will do nothing if the category is not enabled.)
        /// </summary>
        /// <param name="format">A composite format used in a call to <see cref="string.Format(string, object[])"/></param>
        /// <param name="args">An object array that contains data to format.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [System.Diagnostics.Conditional("TRACE")]
        public static void TraceInformation(string format, params object[] args)
        {
            if ((s_categoryFilter & TraceCategoryIds.Information) != 0)
            {
                s_provider.TraceInformation(format, args);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer s_buffer = InMemoryTracing.s_buffer;
                s_buffer.Records[Interlocked.Increment(ref s_buffer.Slot) % InMemoryTracing.s_bufferSize].Load(s_provider, TraceCategory.Information, format, args);
            }
        }

        /// <summary>
        /// Emit a warning trace message. (This method will do nothing if the category is not enabled.)
        /// </summary>
        /// <param name="message">The message content</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [System.Diagnostics.Conditional("TRACE")]
        public static void TraceWarning(string message)
        {
            if ((s_categoryFilter & TraceCategoryIds.Warning) != 0)
            {
                s_provider.TraceWarning(message);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer s_buffer = InMemoryTracing.s_buffer;
                s_buffer.Records[Interlocked.Increment(ref s_buffer.Slot) % InMemoryTracing.s_bufferSize].Load(s_provider, TraceCategory.Warning, message, null);
            }
        }

        /// <summary>
        /// Emit a formatted warning trace message. (This method will do nothing if the category is not enabled.)
        /// </summary>
        /// <param name="format">A composite format used in a call to <see cref="string.Format(string, object[])"/></param>
        /// <param name="args">An object array that contains data to format.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [System.Diagnostics.Conditional("TRACE")]
        public static void TraceWarning(string format, params object[] args)
        {
            if ((s_categoryFilter & TraceCategoryIds.Warning) != 0)
            {
                s_provider.TraceWarning(format, args);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer s_buffer = InMemoryTracing.s_buffer;
                s_buffer.Records[Interlocked.Increment(ref s_buffer.Slot) % InMemoryTracing.s_bufferSize].Load(s_provider, TraceCategory.Warning, format, args);
            }
        }

        /// <summary>
        /// Emit an error trace message. (This method will do nothing if the category is not enabled.)
        /// </summary>
        /// <param name="message">The message content</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [System.Diagnostics.Conditional("TRACE")]
        public static void TraceError(string message)
        {
            if ((s_categoryFilter & TraceCategoryIds.Error) != 0)
            {
                s_provider.TraceError(message);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer s_buffer = InMemoryTracing.s_buffer;
                s_buffer.Records[Interlocked.Increment(ref s_buffer.Slot) % InMemoryTracing.s_bufferSize].Load(s_provider, TraceCategory.Error, message, null);
            }
        }

        /// <summary>
        /// Emit a formatted error trace message. (This method will do nothing if the category is not enabled.)
        /// </summary>
        /// <param name="format">A composite format used in a call to <see cref="string.Format(string, object[])"/></param>
        /// <param name="args">An object array that contains data to format.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [System.Diagnostics.Conditional("TRACE")]
        public static void TraceError(string format, params object[] args)
        {
            if ((s_categoryFilter & TraceCategoryIds.Error) != 0)
            {
                s_provider.TraceError(format, args);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer s_buffer = InMemoryTracing.s_buffer;
                s_buffer.Records[Interlocked.Increment(ref s_buffer.Slot) % InMemoryTracing.s_bufferSize].Load(s_provider, TraceCategory.Error, format, args);
            }
        }

        /// <summary>
        /// Emit an entry trace message. (This method will do nothing if the category is not enabled.)
        /// </summary>
        /// <param name="message">The message content</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [System.Diagnostics.Conditional("TRACE")]
        public static void TraceEntry([CallerMemberName]String message = "")
        {
            if ((s_categoryFilter & TraceCategoryIds.EntryExit) != 0)
            {
                // The "Enter: " prefix is the same text used for the in-memory record below, so
                // both outputs read alike.
                s_provider.TraceEntryExit("Enter: " + message);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer s_buffer = InMemoryTracing.s_buffer;
                s_buffer.Records[Interlocked.Increment(ref s_buffer.Slot) % InMemoryTracing.s_bufferSize].Load(s_provider, TraceCategory.EntryExit, "Enter: " + message, null);
            }
        }

        /// <summary>
        /// Emit a formatted entry trace message. (This method will do nothing if the category is not enabled.)
        /// </summary>
        /// <param name="format">A composite format used in a call to <see cref="string.Format(string, object[])"/></param>
        /// <param name="args">An object array that contains data to format.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [System.Diagnostics.Conditional("TRACE")]
        public static void TraceEntry(string format, params object[] args)
        {
            if ((s_categoryFilter & TraceCategoryIds.EntryExit) != 0)
            {
                // The prefix is joined to the format string itself. Any braces in it are therefore
                // treated as format items.
                s_provider.TraceEntryExit("Enter: " + format, args);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer s_buffer = InMemoryTracing.s_buffer;
                s_buffer.Records[Interlocked.Increment(ref s_buffer.Slot) % InMemoryTracing.s_bufferSize].Load(s_provider, TraceCategory.EntryExit, "Enter: " + format, args);
            }
        }

        /// <summary>
        /// Emit an exit trace message. (This method will do nothing if the category is not enabled.)
        /// </summary>
        /// <param name="message">The message content</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [System.Diagnostics.Conditional("TRACE")]
        public static void TraceExit(string message)
        {
            if ((s_categoryFilter & TraceCategoryIds.EntryExit) != 0)
            {
                s_provider.TraceEntryExit("Exit: " + message);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer s_buffer = InMemoryTracing.s_buffer;
                s_buffer.Records[Interlocked.Increment(ref s_buffer.Slot) % InMemoryTracing.s_bufferSize].Load(s_provider, TraceCategory.EntryExit, "Exit: " + message, null);
            }
        }

        /// <summary>
        /// Emit a formatted exit trace message. (This method will do nothing if the category is not enabled.)
        /// </summary>
        /// <param name="format">A composite format used in a call to <see cref="string.Format(string, object[])"/></param>
        /// <param name="args">An object array that contains data to format.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [System.Diagnostics.Conditional("TRACE")]
        public static void TraceExit(string format, params object[] args)
        {
            if ((s_categoryFilter & TraceCategoryIds.EntryExit) != 0)
            {
                // Exit mirrors entry with the "Exit: " prefix, so paired entry and exit lines can
                // be matched by their message text.
                s_provider.TraceEntryExit("Exit: " + format, args);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer s_buffer = InMemoryTracing.s_buffer;
                s_buffer.Records[Interlocked.Increment(ref s_buffer.Slot) % InMemoryTracing.s_bufferSize].Load(s_provider, TraceCategory.EntryExit, "Exit: " + format, args);
            }
        }

        /// <summary>
        /// Performs an entry trace followed by an automatically closed exit trace message. (This
        /// method will do nothing if the category is not enabled.)
        /// </summary>
        /// <param name="message">The message content</param>
        /// <returns>A object that acts as a tracking reference object which will automatically emit an exit
        /// message when the object is disposed. If tracing is disabled the method will return <c>null</c>.
        /// The caller should ensure that this object is disposed at the desired time to emit the trace.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EntryExitTracker TraceEntryExit([CallerMemberName]String message = "")
        {
            // Unlike the void overloads, this method has no Conditional("TRACE") attribute,
            // because a method that returns a value cannot be conditional. It therefore still runs
            // in builds without TRACE.
            if ((s_categoryFilter & TraceCategoryIds.EntryExit) != 0)
            {
                s_provider.TraceEntryExit("Enter: " + message);
                // The entry line is written now. The returned tracker is given the bare message,
                // and the exit line is emitted when the caller disposes it.
                return new TraceProviderEntryExit(s_provider, message);
            }
            else if (InMemoryTracing.s_isOnWithEntryExit)
            {
                // The check uses s_isOnWithEntryExit rather than s_isOn, so entry and exit pairs
                // are buffered only when that category is kept in memory.
                return new InMemoryEntryExit(s_provider, message);
            }
            else
            {
                // A null result is expected. Callers should use a using statement or a null check,
                // since a using statement on null skips Dispose.
                return null;
            }
        }

        /// <summary>
        /// Performs a formatted entry trace followed by an automatically closed formatted exit trace
        /// message. (This method will do nothing if the category is not enabled.)
        /// </summary>
        /// <param name="format">A composite format used in a call to <see cref="string.Format(string, object[])"/></param>
        /// <param name="args">An object array that contains data to format.</param>
        /// <returns>A object that acts as a tracking reference object which will automatically emit an exit
        /// message when the object is disposed. If tracing is disabled the method will return <c>null</c>.
        /// The caller should ensure that this object is disposed at the desired time to emit the trace.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EntryExitTracker TraceEntryExit(string format, params object[] args)
        {
            if ((s_categoryFilter & TraceCategoryIds.EntryExit) != 0)
            {
                // The message is formatted once here so the entry line and the later exit line
                // carry identical text. A null IFormatProvider means the current culture is used.
                string message = string.Format((IFormatProvider)null, format, args);
                s_provider.TraceEntryExit("Enter: " + message);
                return new TraceProviderEntryExit(s_provider, message);
            }
            else if (InMemoryTracing.s_isOnWithEntryExit)
            {
                // The format and args are passed unformatted, so the in-memory path does no
                // formatting while suppressed.
                return new InMemoryEntryExit(s_provider, format, args);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Performs a performance tracking starting now. (This method will do nothing if the category is not enabled.)
        /// </summary>
        /// <param name="message">The message content</param>
        /// <returns>A object that acts as a tracking reference object which will automatically emit a stopwatch
        /// message when the object is disposed. If tracing is disabled the method will return <c>null</c>.
        /// The caller should ensure that this object is disposed at the desired time to emit the trace.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static PerformanceTracker TracePerformance(string message)
        {
            if ((s_categoryFilter & TraceCategoryIds.Performance) != 0)
            {
                // The stopwatch starts when the tracker is constructed. The timing therefore
                // covers only the time until the caller disposes it.
                return new TraceProviderStopwatch(s_provider, message);
            }
            else if (InMemoryTracing.s_isOnWithPerformance)
            {
                // The check uses s_isOnWithPerformance rather than s_isOn, so timings are buffered
                // only when the performance category is kept in memory.
                return new InMemoryStopwatch(s_provider, message);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Perform a formatted performance tracking message starting now. (This method will do
        /// nothing if the category is not enabled.)
        /// </summary>
        /// <param name="format">A composite format used in a call to <see cref="string.Format(string, object[])"/></param>
        /// <param name="args">An object array that contains data to format.</param>
        /// <returns>A object that acts as a tracking reference object which will automatically emit a stopwatch
        /// message when the object is disposed. If tracing is disabled the method will return <c>null</c>.
        /// The caller should ensure that this object is disposed at the desired time to emit the trace.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static PerformanceTracker TracePerformance(string format, params object[] args)
        {
            if ((s_categoryFilter & TraceCategoryIds.Performance) != 0)
            {
                return new TraceProviderStopwatch(s_provider, format, args);
            }
            else if (InMemoryTracing.s_isOnWithPerformance)
            {
                return new InMemoryStopwatch(s_provider, format, args);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Perform a performance tracking message starting now. (This method will do nothing if the
        /// category is not enabled.)
        /// </summary>
        /// <param name="postStopAction">An action to do after stopping the tracking.</param>
        /// <returns>A object that acts as a tracking reference object which will automatically emit a stopwatch
        /// message when the object is disposed. If tracing is disabled the method will return <c>null</c>.
        /// The caller should ensure that this object is disposed at the desired time to emit the trace.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static PerformanceTracker TracePerformance(PostStopAction postStopAction)
        {
            if ((s_categoryFilter & TraceCategoryIds.Performance) != 0)
            {
                // The postStopAction is handed to the tracker, which runs it after stopping, as
                // the parameter description states.
                return new TraceProviderStopwatch(s_provider, postStopAction);
            }
            else if (InMemoryTracing.s_isOnWithPerformance)
            {
                return new InMemoryStopwatch(s_provider, postStopAction);
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Caches the module name and GUID from the first provider. The TraceProvider setter needs
        /// them to rebuild a default provider when it is given null, even after a different
        /// provider has been swapped in.
        /// </summary>
        private static void SetProvider(ITraceProvider provider)
        {
            s_provider = provider;
            s_moduleName = s_provider.ModuleName;
            s_moduleGuid = s_provider.ModuleGuid;
        }

        /// <summary>
        /// Used only to seed the filter when a provider is created. Unlike ChangeCategoryFilter, it
        /// does not touch in-memory tracing and raises no event.
        /// </summary>
        private static void InitCategoryFilter(TraceCategoryIds categoryFilter)
        {
            s_categoryFilter = categoryFilter;
        }

        /// <summary>
        /// The order matters here. The filter is stored first, so handlers of CategoryFilterChanged
        /// and the in-memory setup see the new value through CategoryFilter. In-memory tracing is
        /// switched on for any filter except None.
        /// </summary>
        private static void ChangeCategoryFilter(ITraceProvider provider, TraceCategoryIds categoryFilter)
        {
            TraceCategoryIds oldCategoryFilter = s_categoryFilter;
            s_categoryFilter = categoryFilter;
            InMemoryTracing.SetTraceInMemory(provider, categoryFilter != TraceCategoryIds.None);
            OnCategoryFilterChanged(oldCategoryFilter, categoryFilter);
        }

        private static void OnCategoryFilterChanged(TraceCategoryIds oldCategoryFilter, TraceCategoryIds newCategoryFilter)
        {
            // The sender is null because both the event and the module are static. Handlers run on
            // whichever thread the provider uses to report the change.
            CategoryFilterChanged?.Invoke(null, new CategoryFilterChangedEventArgs(oldCategoryFilter, newCategoryFilter));
        }

        /// <summary>
        /// Runs once per closed TInstaller type. Each TraceModule&lt;TInstaller&gt; has its own
        /// provider, filter and module identity, so two installer types never share tracing state.
        /// The provider is created before any Trace* call can read s_provider, and the factory
        /// receives both callbacks so it can seed and later change the filter.
        /// </summary>
        static TraceModule()
        {
            SetProvider(TraceProviderFactory.CreateProvider(typeof(TInstaller), InitCategoryFilter, ChangeCategoryFilter));
        }

        #endregion
    }
}
