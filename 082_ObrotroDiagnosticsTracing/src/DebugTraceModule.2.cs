using System;
using System.Configuration.Install;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// This class provides a facility to log tracing in simple and extensible manner
    /// which is required for design, development and deployment in this project.
    /// </summary>
    /// <typeparam name="TInstaller">The type of trace module installer.</typeparam>
    /// <threadsafety static="false" instance="false"/>
    /// <seealso cref="DebugTraceModuleInstaller"/>
    /// <seealso cref="EntryExitTracker"/>
    /// <seealso cref="PerformanceTracker"/>
    /// <seealso cref="TraceProviderEntryExit"/>
    /// <seealso cref="InMemoryEntryExit"/>
    /// <seealso cref="ITraceProvider"/>
    public class DebugTraceModule<TInstaller> where TInstaller : DebugTraceModuleInstaller
    {
        #region Private Fields

        /// <summary>
        /// Specifies category filter changed event handler.
        /// </summary>
        private static EventHandler<CategoryFilterChangedEventArgs> s_categoryFilterChanged;

        /// <summary>
        /// Specifies trace category filter.
        /// </summary>
        private static TraceCategoryIds s_categoryFilter = TraceCategoryIds.All;

        /// <summary>
        /// Specifies trace provider.
        /// </summary>
        private static ITraceProvider s_provider;

        /// <summary>
        /// Specifies module name.
        /// </summary>
        private static string s_moduleName;

        /// <summary>
        /// Specifies module GUID.
        /// </summary>
        private static string s_moduleGuid;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets trace category filter.
        /// </summary>
        public static TraceCategoryIds CategoryFilter
        {
            // Reads the field set by the provider's init or change callback; the filter starts as
            // All until a callback assigns it.
            get
            {
                return s_categoryFilter;
            }
        }

        /// <summary>
        /// Gets or sets trace provider.
        /// </summary>
        /// <value>
        /// A sealed implementation of <see cref="ITraceProvider"/> interface.<br />
        /// New value to be set, or null to specify default trace provider.
        /// </value>
        /// <returns>
        /// <see cref="ITraceProvider"/> interface.<br />
        /// Requested trace provider, or default one when null was passed to setter.
        /// </returns>
        public static ITraceProvider TraceProvider
        {
            get
            {
                return s_provider;
            }
            set
            {
                // A null value rebuilds the default provider from the module name and GUID
                // captured by SetProvider in the static constructor.
                if (value == null)
                {
                    ITraceProvider traceProvider = TraceProviderFactory.CreateProvider(
                        s_moduleName,
                        s_moduleGuid,
                        InitCategoryFilter,
                        ChangeCategoryFilter
                        );
                    // Only this branch swaps the field atomically; the non-null branch below uses
                    // a plain assignment.
                    Interlocked.Exchange(ref s_provider, traceProvider);
                }
                else
                {
                    // The outgoing CtxTraceListener is unhooked first, so it can no longer change
                    // this module's filter once it has been replaced.
                    if (s_provider != null)
                    {
                        var ctxTrace = s_provider as CtxTraceListener;
                        if (ctxTrace != null)
                        {
                            ctxTrace.SetChangeCategoryFilterCallback(null);
                        }
                    }
                    var ctxValue = value as CtxTraceListener;
                    if (ctxValue != null)
                    {
                        // Only a CtxTraceListener gets the callback; any other provider cannot
                        // change the filter at runtime.
                        ctxValue.SetChangeCategoryFilterCallback(ChangeCategoryFilter);
                    }
                    s_provider = value;
                }
            }
        }

        #endregion Public Properties

        #region Events

        /// <summary>
        /// <para>
        /// Occurs when trace category filter was changed.
        /// </para>
        /// </summary>
        public static event EventHandler<CategoryFilterChangedEventArgs> CategoryFilterChanged
        {
            add
            {
                // Lock-free add: combine onto a snapshot, and retry if another thread replaced the
                // delegate between the read and the CompareExchange.
                var eventHandler = s_categoryFilterChanged;
                EventHandler<CategoryFilterChangedEventArgs> wasHandler;
                do
                {
                    wasHandler = eventHandler;
                    EventHandler<CategoryFilterChangedEventArgs> willBeHandler = (EventHandler<CategoryFilterChangedEventArgs>)
                        Delegate.Combine(wasHandler, value);
                    // CompareExchange returns the value actually stored; when it differs from the
                    // snapshot, the loop repeats with that newer value.
                    eventHandler = Interlocked.CompareExchange(ref s_categoryFilterChanged, willBeHandler, wasHandler);
                } while (eventHandler != wasHandler);
            }
            remove
            {
                // Same retry loop as add; Delegate.Remove leaves the chain unchanged when the
                // handler is not in it.
                var eventHandler = s_categoryFilterChanged;
                EventHandler<CategoryFilterChangedEventArgs> wasHandler;
                do
                {
                    wasHandler = eventHandler;
                    EventHandler<CategoryFilterChangedEventArgs> willBeHandler = (EventHandler<CategoryFilterChangedEventArgs>)
                        Delegate.Remove(wasHandler, value);
                    eventHandler = Interlocked.CompareExchange(ref s_categoryFilterChanged, willBeHandler, wasHandler);
                } while (eventHandler != wasHandler);
            }
        }

        #endregion Events

        #region Public Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        protected DebugTraceModule()
        {
        }

        /// <summary>
        /// Runs once per closed generic type, so each TInstaller gets its own provider, filter and
        /// handler set.
        /// </summary>
        static DebugTraceModule()
        {
            // The factory is passed InitCategoryFilter so it can set the starting filter while the
            // provider is being built.
            SetProvider(TraceProviderFactory.CreateProvider(
                typeof(TInstaller),
                InitCategoryFilter,
                ChangeCategoryFilter)
                );
        }

        /// <summary>
        /// <b>For IDE Debugger use only:</b><br />
        /// Creates a new AppDomain specific trace forwarding provider.
        /// </summary>
        /// <returns>Specifies an AppDomain specific trace forwarding provider.</returns>
        public static ITraceProvider NewAppDomainForwarder()
        {
            // Wraps whichever provider is current at the time of the call; a later change to
            // TraceProvider does not reach this forwarder.
            return new AppDomainForwarder(s_provider);
        }

        #endregion Public Methods

        #region Public Methods (Category = Verbose)

        /// <summary>
        /// Logs a verbose message.
        /// </summary>
        /// <param name="message">
        /// The target message.
        /// </param>
        [Conditional("DEBUG")]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TraceVerbose(string message)
        {
            // Calls are compiled out unless DEBUG is defined, so none of this runs in release
            // builds of callers. A message that is filtered out still goes to the ring buffer
            // whenever in-memory tracing is on.
            if ((s_categoryFilter & TraceCategoryIds.Verbose) != 0)
                s_provider.TraceVerbose(message);
            else if (InMemoryTracing.s_isOn)
            {
                var buffer = InMemoryTracing.s_buffer;
                // Slot only ever grows; the modulo wraps it, so the oldest records get
                // overwritten. Example: with a size of 256, slot 257 writes record 1. After int
                // overflow the slot is negative, and the modulo result is then negative as well.
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                    s_provider,
                    TraceCategory.Verbose,
                    message,
                    null
                    );
            }
        }

        /// <summary>
        /// Logs a verbose message combined with the specified object.
        /// </summary>
        /// <param name="format">
        /// The string that contains zero or more format items.
        /// </param>
        /// <param name="args">
        /// An object array that contains zero or more objects to format.
        /// </param>
        [Conditional("DEBUG")]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TraceVerbose(string format, params object[] args)
        {
            // Same routing as the single-message overload; the format and args are passed on
            // unformatted.
            if ((s_categoryFilter & TraceCategoryIds.Verbose) != 0)
                s_provider.TraceVerbose(format, args);
            else if (InMemoryTracing.s_isOn)
            {
                var buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                    s_provider,
                    TraceCategory.Verbose,
                    format,
                    args
                    );
            }
        }

        #endregion Public Methods (Category = Verbose)

        #region Public Methods (Category = Information)

        /// <summary>
        /// Logs an information message.
        /// </summary>
        /// <param name="message">
        /// The target message.
        /// </param>
        [Conditional("DEBUG")]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TraceInformation(string message)
        {
            if ((s_categoryFilter & TraceCategoryIds.Information) != 0)
                s_provider.TraceInformation(message);
            else if (InMemoryTracing.s_isOn)
            {
                var buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                    s_provider,
                    TraceCategory.Information,
                    message,
                    null);
            }
        }

        /// <summary>
        /// Logs an information message combined with the specified object.
        /// </summary>
        /// <param name="format">
        /// The string that contains zero or more format items.
        /// </param>
        /// <param name="args">
        /// An object array that contains zero or more objects to format.
        /// </param>
        [Conditional("DEBUG")]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TraceInformation(string format, params object[] args)
        {
            if ((s_categoryFilter & TraceCategoryIds.Information) != 0)
                s_provider.TraceInformation(format, args);
            else if (InMemoryTracing.s_isOn)
            {
                var buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                    s_provider,
                    TraceCategory.Information,
                    format,
                    args
                    );
            }
        }

        #endregion Public Methods (Category = Information)

        #region Public Methods (Category = Warning)

        /// <summary>
        /// Logs a warning message.
        /// </summary>
        /// <param name="message">
        /// The target message.
        /// </param>
        [Conditional("DEBUG")]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TraceWarning(string message)
        {
            if ((s_categoryFilter & TraceCategoryIds.Warning) != 0)
                s_provider.TraceWarning(message);
            else if (InMemoryTracing.s_isOn)
            {
                var buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                    s_provider,
                    TraceCategory.Warning,
                    message,
                    null
                    );
            }
        }

        /// <summary>
        /// Logs a warning message combined with the specified object.
        /// </summary>
        /// <param name="format">
        /// The string that contains zero or more format items.
        /// </param>
        /// <param name="args">
        /// An object array that contains zero or more objects to format.
        /// </param>
        [Conditional("DEBUG")]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TraceWarning(string format, params object[] args)
        {
            if ((s_categoryFilter & TraceCategoryIds.Warning) != 0)
                s_provider.TraceWarning(format, args);
            else if (InMemoryTracing.s_isOn)
            {
                var buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                    s_provider,
                    TraceCategory.Warning,
                    format,
                    args
                    );
            }
        }

        #endregion Public Methods (Category = Warning)

        #region Public Methods (Category = Error)

        /// <summary>
        /// Logs an error message.
        /// </summary>
        /// <param name="message">
        /// The target message.
        /// </param>
        [Conditional("DEBUG")]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TraceError(string message)
        {
            if ((s_categoryFilter & TraceCategoryIds.Error) != 0)
                s_provider.TraceError(message);
            else if (InMemoryTracing.s_isOn)
            {
                var buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                    s_provider,
                    TraceCategory.Error,
                    message,
                    null
                    );
            }
        }

        /// <summary>
        /// Logs an error message combined with the specified object.
        /// </summary>
        /// <param name="format">
        /// The string that contains zero or more format items.
        /// </param>
        /// <param name="args">
        /// An object array that contains zero or more objects to format.
        /// </param>
        [Conditional("DEBUG")]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TraceError(string format, params object[] args)
        {
            if ((s_categoryFilter & TraceCategoryIds.Error) != 0)
                s_provider.TraceError(format, args);
            else if (InMemoryTracing.s_isOn)
            {
                var buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                    s_provider,
                    TraceCategory.Error,
                    format,
                    args
                    );
            }
        }

        #endregion Public Methods (Category = Error)

        #region Public Methods (Category = EntryExit)

        /// <summary>
        /// <para>
        /// Logs a trace entry.
        /// </para>
        /// </summary>
        /// <param name="message">
        /// The target message.<br />
        /// When omitted, the caller member name where this function is being called is set.
        /// </param>
        [Conditional("DEBUG")]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TraceEntry([CallerMemberName]string message = "")
        {
            // The "Enter: " prefix is added in both branches, so buffered and provider output read
            // the same.
            if ((s_categoryFilter & TraceCategoryIds.EntryExit) != 0)
                s_provider.TraceEntryExit("Enter: " + message);
            else if (InMemoryTracing.s_isOn)
            {
                var buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                    s_provider,
                    TraceCategory.EntryExit,
                    "Enter: " + message,
                    null
                    );
            }
        }

        /// <summary>
        /// <para>
        /// Logs a trace entry combined with the specified object.
        /// </para>
        /// </summary>
        /// <param name="format">
        /// The string that contains zero or more format items.
        /// </param>
        /// <param name="args">
        /// An object array that contains zero or more objects to format.
        /// </param>
        [Conditional("DEBUG")]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TraceEntry(string format, params object[] args)
        {
            // The prefix goes on the format string, so it becomes part of the format passed with
            // args.
            if ((s_categoryFilter & TraceCategoryIds.EntryExit) != 0)
                s_provider.TraceEntryExit("Enter: " + format, args);
            else if (InMemoryTracing.s_isOn)
            {
                var buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                    s_provider,
                    TraceCategory.EntryExit,
                    "Enter: " + format,
                    args
                    );
            }
        }

        /// <summary>
        /// <para>
        /// Logs a trace exit.
        /// </para>
        /// </summary>
        /// <param name="message">
        /// The target message.
        /// </param>
        [Conditional("DEBUG")]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TraceExit(string message)
        {
            // Pairs with TraceEntry through the "Exit: " prefix.
            if ((s_categoryFilter & TraceCategoryIds.EntryExit) != 0)
                s_provider.TraceEntryExit("Exit: " + message);
            else if (InMemoryTracing.s_isOn)
            {
                var buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                    s_provider, 
                    TraceCategory.EntryExit,
                    "Exit: " + message,
                    null
                    );
            }
        }

        /// <summary>
        /// <para>
        /// Logs a trace exit combined with the specified object.
        /// </para>
        /// </summary>
        /// <param name="format">
        /// The string that contains zero or more format items.
        /// </param>
        /// <param name="args">
        /// An object array that contains zero or more objects to format.
        /// </param>
        [Conditional("DEBUG")]
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void TraceExit(string format, params object[] args)
        {
            if ((s_categoryFilter & TraceCategoryIds.EntryExit) != 0)
               s_provider.TraceEntryExit("Exit: " + format, args);
            else if (InMemoryTracing.s_isOn)
            {
                var buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                    s_provider,
                    TraceCategory.EntryExit,
                    "Exit: " + format,
                    args
                    );
            }
        }

        /// <summary>
        /// <para>
        /// Returns no entry and exit tracker; nothing is logged.
        /// </para>
        /// </summary>
        /// <param name="message">
        /// The target message.<br />
        /// When omitted, the caller member name where this function is being called is set.
        /// </param>
        /// <returns>
        /// Always null.
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EntryExitTracker TraceEntryExit([CallerMemberName]string message = "")
        {
               // The message is ignored and null is returned, so callers wrapping this in a using
               // statement log nothing.
               return null;
        }

        /// <summary>
        /// <para>
        /// Returns no entry and exit tracker; nothing is logged.
        /// </para>
        /// </summary>
        /// <param name="format">
        /// The string that contains zero or more format items.
        /// </param>
        /// <returns>
        /// Always null.
        /// </returns>
        /// <param name="args">
        /// An object array that contains zero or more objects to format.
        /// </param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static EntryExitTracker TraceEntryExit(string format, params object[] args)
        {
                return null;
        }

        #endregion Public Methods (Category = EntryExit)

        #region Public Methods (Category = Performance)

        /// <summary>
        /// <para>
        /// Returns no performance tracker; nothing is logged.
        /// </para>
        /// </summary>
        /// <param name="message">
        /// The target message.
        /// </param>
        /// <returns>
        /// Always null.
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static PerformanceTracker TracePerformance(string message)
        {
                // Always returns null, so a using block around it does no tracking.
                return null;
        }

        /// <summary>
        /// <para>
        /// Returns no performance tracker; nothing is logged.
        /// </para>
        /// </summary>
        /// <param name="format">
        /// The string that contains zero or more format items.
        /// </param>
        /// <param name="args">
        /// An object array that contains zero or more objects to format.
        /// </param>
        /// <returns>
        /// Always null.
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static PerformanceTracker TracePerformance(string format, params object[] args)
        {
                return null;
        }

        /// <summary>
        /// <para>
        /// Returns no performance tracker; nothing is logged.
        /// </para>
        /// </summary>
        /// <returns>
        /// Always null.
        /// </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static PerformanceTracker TracePerformance(PostStopAction postStopAction)
        {
                return null;
        }

        #endregion Public Methods (Category = Performance)

        #region Private Methods

        /// <summary>
        /// Sets provider.
        /// </summary>
        private static void SetProvider(ITraceProvider provider)
        {
            // Caches the name and GUID so the TraceProvider setter can rebuild a default provider
            // later. The provider must not be null here.
            s_provider = provider;
            s_moduleName = s_provider.ModuleName;
            s_moduleGuid = s_provider.ModuleGuid;
        }

        /// <summary>
        /// <b>Internal use only:</b><br />
        /// Callback when initializing category filter at constructor time.
        /// </summary>
        /// <param name="categoryFilter">
        /// A bitwised integer of <see cref="TraceCategoryIds"/> enumeration.
        /// </param>
        private static void InitCategoryFilter(TraceCategoryIds categoryFilter)
        {
            // Only sets the field; it raises no event and leaves in-memory tracing unchanged.
            s_categoryFilter = categoryFilter;
        }

        /// <summary>
        /// <b>Internal use only:</b><br />
        /// Callback when changing category filter runtime programmatically through <see cref="CtxTraceListener"/>.
        /// </summary>
        /// <param name="provider">
        /// A sealed implementation of <see cref="ITraceProvider"/> interface.
        /// </param>
        /// <param name="categoryFilter">
        /// A bitwised integer of <see cref="TraceCategoryIds"/> enumeration.
        /// </param>
        private static void ChangeCategoryFilter(ITraceProvider provider, TraceCategoryIds categoryFilter)
        {
            // The old value is captured before the write so the event can report both values.
            TraceCategoryIds oldCategoryFilter = s_categoryFilter;
            s_categoryFilter = categoryFilter;

            // In-memory tracing is turned on for any filter except None.
            InMemoryTracing.SetTraceInMemory(provider, categoryFilter != TraceCategoryIds.None);

            // The event is raised last, after the filter and the in-memory state are already
            // updated.
            OnCategoryFilterChanged(oldCategoryFilter, categoryFilter);
        }

        /// <summary>
        /// Trigger "category filter changed" event.
        /// </summary>
        private static void OnCategoryFilterChanged(TraceCategoryIds oldCategoryFilter, TraceCategoryIds newCategoryFilter)
        {
            // The handler is copied to a local so that a concurrent remove cannot set it to null
            // between the check and the invoke.
            var eventHandler = s_categoryFilterChanged;
            if (eventHandler != null)
                eventHandler(null, new CategoryFilterChangedEventArgs(oldCategoryFilter, newCategoryFilter));
        }

        #endregion Private Methods
    }

    /// <summary>
    /// Instructs the trace module installer on the type on which it should be applied.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class TraceModuleAttribute : Attribute
    {
        /// <summary>
        /// Specifies trace module name.
        /// </summary>
        public string ModuleName
        {
            get;
            private set;
        }

        /// <summary>
        /// Specifies trace module GUID.
        /// </summary>
        public string ModuleGuid
        {
            get;
            private set;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="moduleName">Specifies trace module name.</param>
        /// <param name="moduleGuid">Specifies trace module GUID.</param>
        public TraceModuleAttribute(string moduleName, string moduleGuid = null)
        {
            // The GUID may be null when the constructor is given only a name.
            ModuleName = moduleName;
            ModuleGuid = moduleGuid;
        }
    }
}
