using System;
using System.Configuration;
using System.Threading;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// Holds a category filter and a provider. Each trace call checks the filter's bit first, so a
    /// cleared bit costs one AND and a branch, plus a ring-buffer write when in-memory tracing is
    /// on.
    /// </summary>
    public class TraceModule
    {
        #region Private Fields
        /// <summary>
        /// Event for handling when the Category Filter is changed.
        /// </summary>
        private EventHandler<CategoryFilterChangedEventArgs> m_categoryFilterChangedEvent;

        /// <summary>
        /// The trace listener that this module is associated with.
        /// </summary>
        private ITraceProvider m_provider;

        /// <summary>
        /// The module name.
        /// </summary>
        private string m_moduleName;

        /// <summary>
        /// The module unique id.
        /// </summary>
        private string m_moduleGuid;

        /// <summary>
        /// The application-level configuration for this module
        /// </summary>
        private Configuration m_configuration;

        /// <summary>
        /// The current category filter being used to trace.
        /// </summary>
        private TraceCategoryIds m_categoryFilter = TraceCategoryIds.All;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the category filter.
        /// </summary>
        /// <value>
        /// The category filter.
        /// </value>
        public TraceCategoryIds CategoryFilter { get { return m_categoryFilter; } }

        /// <summary>
        /// Gets or sets the trace provider.
        /// </summary>
        /// <value>
        /// The trace provider.
        /// </value>
        /// <remarks>
        /// If set to null, a new provider which has read the registry is created for this module.
        /// </remarks>
        public ITraceProvider TraceProvider
        {
            get { return m_provider; }
            set
            {
                // Let's not lock(this) as we may deadlock during Obrotro.Diagnostics.Tracing.CtxTraceListener.SetChangeCategoryFilterCallback
                if (value == null)
                {
                    // A null value asks for a fresh provider built from the stored name, unique id
                    // and configuration. The old provider's callback is not detached on this path.
                    var provider = TraceProviderFactory.CreateProvider(m_moduleName, m_moduleGuid, InitCategoryFilter, 
                                                                       ChangeCategoryFilter, m_configuration, (SettingInterceptor)null, null);
                    // Publishes the new provider atomically, so trace calls on other threads see
                    // either the old provider or the new one.
                    Interlocked.Exchange(ref m_provider, provider);
                }
                else
                {
                    // Detaches the filter callback from the outgoing listener so it can no longer
                    // change this module's filter after being replaced.
                    if (m_provider != null)
                    {
                        var galretiaListener = m_provider as CtxTraceListener;
                        if (galretiaListener != null)
                        {
                            galretiaListener.SetChangeCategoryFilterCallback(null);
                        }
                    }

                    var galretiaNewListener = value as CtxTraceListener;
                    if (galretiaNewListener != null)
                    {
                        // Attaches the callback before the field is assigned, so a filter change
                        // that arrives during the swap still reaches this module.
                        galretiaNewListener.SetChangeCategoryFilterCallback(ChangeCategoryFilter);
                    }

                    // Unlike SetProvider, this assignment does not update the stored module name
                    // and unique id.
                    m_provider = value;
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// The event for when the category filter is changed.
        /// The callback to this event fired is a synchronous call - it is fired in the same thread as that changes the category filter.
        /// </summary>
        public event EventHandler<CategoryFilterChangedEventArgs> CategoryFilterChanged
        {
            // Lock-free add. Combine against a snapshot and retry while another thread has
            // replaced the delegate in between, so no subscriber is lost.
            add
            {
                // there are chances that multiple subscribers may subscribe to the event. So, using the pattern to add delegates safely.
                // could have used locks instead, but the chance of concurrent subscribers is low.
                EventHandler<CategoryFilterChangedEventArgs> handler = m_categoryFilterChangedEvent;
                EventHandler<CategoryFilterChangedEventArgs> assumedHandler;
                do
                {
                    // A delegate is immutable, so Combine builds a new instance and the snapshot
                    // stays unchanged.
                    assumedHandler = handler;
                    var newListener = (EventHandler<CategoryFilterChangedEventArgs>)Delegate.Combine((Delegate)assumedHandler, (Delegate)value);
                    // CompareExchange returns the value it found. If that differs from the
                    // snapshot, the loop repeats with the newer value.
                    handler = Interlocked.CompareExchange<EventHandler<CategoryFilterChangedEventArgs>>(ref m_categoryFilterChangedEvent, newListener, assumedHandler);
                } while (handler != assumedHandler);
            }
            // Same compare-and-retry loop as add, using Remove. Removing a handler that was never
            // added leaves the delegate unchanged.
            remove
            {
                // there are chances that multiple subscribers may subscribe to the event. So, using the pattern to remove delegates safely.
                // could have used locks instead, but the chance of concurrent subscribers is low.
                EventHandler<CategoryFilterChangedEventArgs> handler = m_categoryFilterChangedEvent;
                EventHandler<CategoryFilterChangedEventArgs> assumedHandler;
                do
                {
                    assumedHandler = handler;
                    var newListener = (EventHandler<CategoryFilterChangedEventArgs>)Delegate.Remove((Delegate)assumedHandler, (Delegate)value);
                    handler = Interlocked.CompareExchange<EventHandler<CategoryFilterChangedEventArgs>>(ref m_categoryFilterChangedEvent, newListener, assumedHandler);
                } while (handler != assumedHandler);
            }
        }
        #endregion

        #region AppDomainForwarding

        /// <summary>
        /// The forwarder wraps the provider current at this moment. A later change to TraceProvider
        /// does not reach it.
        /// </summary>
        public ITraceProvider NewAppDomainForwarder()
        {
            return new AppDomainForwarder(m_provider);
        }

        /// <summary>
        /// Defaults to NullProvider, which keeps m_provider non-null so the trace methods can call
        /// it without a null check.
        /// </summary>
        public TraceModule()
            : this((ITraceProvider)new NullProvider())
        {
        }

        /// <summary>
        /// The bound InitCategoryFilter and ChangeCategoryFilter methods are handed to the factory
        /// so the provider can set the initial filter and push later changes.
        /// </summary>
        public TraceModule(Type traceModuleInstallerType)
        {
            this.SetProvider(TraceProviderFactory.CreateProvider(traceModuleInstallerType,
                                        this.InitCategoryFilter, this.ChangeCategoryFilter,
                                        (Configuration)null, (SettingInterceptor)null, null));
        }

        public TraceModule(Type traceModuleInstallerType, Configuration appConfig)
        {
            this.SetProvider(TraceProviderFactory.CreateProvider(traceModuleInstallerType,
                                        this.InitCategoryFilter, this.ChangeCategoryFilter, appConfig,
                                        (SettingInterceptor)null, null));
            // Configuration is stored after SetProvider so that a null TraceProvider assignment
            // can later rebuild the provider from the same source.
            this.m_configuration = appConfig;
        }

        public TraceModule(string moduleName)
        {
            // Passes a null unique id. SetProvider then takes whatever id the created provider
            // reports.
            this.SetProvider(TraceProviderFactory.CreateProvider(moduleName, (string)null,
                                        this.InitCategoryFilter, this.ChangeCategoryFilter,
                                        (Configuration)null, (SettingInterceptor)null, null));
        }

        public TraceModule(string moduleName, Configuration appConfig)
        {
            this.SetProvider(TraceProviderFactory.CreateProvider(moduleName, (string)null,
                                        this.InitCategoryFilter, this.ChangeCategoryFilter, appConfig,
                                        (SettingInterceptor)null, null));
            this.m_configuration = appConfig;
        }

        public TraceModule(string moduleName, string moduleGuid)
        {
            // The name and unique id are passed through as given. SetProvider then overwrites the
            // stored values with what the provider reports.
            this.SetProvider(TraceProviderFactory.CreateProvider(moduleName, moduleGuid,
                                        this.InitCategoryFilter, this.ChangeCategoryFilter,
                                        (Configuration)null, (SettingInterceptor)null, null));
        }

        public TraceModule(string moduleName, string moduleGuid, Configuration appConfig)
        {
            this.SetProvider(TraceProviderFactory.CreateProvider(moduleName, moduleGuid,
                                        this.InitCategoryFilter, this.ChangeCategoryFilter, appConfig,
                                        (SettingInterceptor)null, null));
            this.m_configuration = appConfig;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceModule" /> class.
        /// </summary>
        /// <param name="traceModuleInstallerType">Type of the trace module installer.</param>
        /// <param name="settingGetter">The setting getter.</param>
        public TraceModule(Type traceModuleInstallerType, SettingGetter settingGetter)
        {
            // Settings come from the getter rather than from a Configuration, so m_configuration
            // stays null for this module.
            SetProvider(TraceProviderFactory.CreateProvider(traceModuleInstallerType, this.InitCategoryFilter,
                                                            this.ChangeCategoryFilter,
                                                            settingGetter));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceModule"/> class.
        /// </summary>
        /// <param name="moduleName">Name of the module.</param>
        /// <param name="settingGetter">The setting getter.</param>
        public TraceModule(string moduleName, SettingGetter settingGetter)
        {
            SetProvider(TraceProviderFactory.CreateProvider(moduleName, null, this.InitCategoryFilter,
                                                            this.ChangeCategoryFilter, settingGetter));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceModule" /> class.
        /// </summary>
        /// <param name="moduleName">Name of the module.</param>
        /// <param name="moduleGuid">The module unique id.</param>
        /// <param name="settingGetter">The setting getter.</param>
        public TraceModule(string moduleName, string moduleGuid, SettingGetter settingGetter)
        {
            SetProvider(TraceProviderFactory.CreateProvider(moduleName, moduleGuid, this.InitCategoryFilter,
                                                            this.ChangeCategoryFilter,
                                                            settingGetter));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceModule" /> class.
        /// </summary>
        /// <param name="moduleName">Name of the module.</param>
        /// <param name="moduleGuid">The module unique id.</param>
        /// <param name="configuration">Application configuration, if the provider is set up in a node in app.config.</param>
        /// <param name="settingInterceptor">Interceptor method for overriding settings fetched, if needed.</param>
        /// <param name="providerTypeName">Optional type name of the provider to create.</param>
        public TraceModule(string moduleName, string moduleGuid, Configuration configuration, SettingInterceptor settingInterceptor, string providerTypeName = null)
        {
            // A non-null providerTypeName selects the provider type to create. CdfDualModule uses
            // this to create replicating providers.
            SetProvider(TraceProviderFactory.CreateProvider(moduleName, moduleGuid, this.InitCategoryFilter,
                                                            this.ChangeCategoryFilter,
                                                            configuration, settingInterceptor, providerTypeName));
        }

        /// <summary>
        /// Caller-supplied provider. A null provider throws ArgumentNullException from SetProvider.
        /// </summary>
        public TraceModule(ITraceProvider provider)
        {
            SetProvider(provider);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Sets the trace provider and takes over its module name and unique id.
        /// </summary>
        /// <param name="provider">The trace provider.</param>
        protected void SetProvider(ITraceProvider provider)
        {
            // Every trace method calls m_provider without a null check, so null is rejected here.
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            m_provider = provider;
            // Name and unique id are taken from the provider, overriding any constructor
            // arguments, so a later rebuild uses the provider's view.
            m_moduleName = m_provider.ModuleName;
            m_moduleGuid = m_provider.ModuleGuid;
        }

        /// <summary>
        /// Called when the trace Provider is initialized.
        /// </summary>
        /// <param name="categoryFilter">The category filter.</param>
        protected void InitCategoryFilter(TraceCategoryIds categoryFilter)
        {
            // Sets only the initial value. No event is raised and in-memory tracing is left
            // unchanged.
            m_categoryFilter = categoryFilter;
        }

        /// <summary>
        /// Called when the policy for the category filter for a module is changed.
        /// </summary>
        /// <param name="provider">The trace listener provider.</param>
        /// <param name="categoryFilter">The category filter.</param>
        protected void ChangeCategoryFilter(ITraceProvider provider, TraceCategoryIds categoryFilter)
        {           
            // The old value is captured before assignment so the event can report both values.
            // This read-then-write pair is not atomic.
            var oldCategoryFilter = m_categoryFilter;
            m_categoryFilter = categoryFilter;

            // Turn ETW memory tracing on or off as the category filter is changed. Stop receiving tracing in ETW if marked category is None.
            InMemoryTracing.SetTraceInMemory(provider, categoryFilter != TraceCategoryIds.None);

            // Handlers run synchronously on the thread that changed the filter, after in-memory
            // tracing has been updated.
            OnCategoryFilterChanged(oldCategoryFilter, categoryFilter);
        }

        /// <summary>
        /// On category filter changed.
        /// </summary>
        /// <param name="oldCategoryFilter">The old category filter.</param>
        /// <param name="newCategoryFilter">The new category filter.</param>
        protected virtual void OnCategoryFilterChanged(TraceCategoryIds oldCategoryFilter, TraceCategoryIds newCategoryFilter)
        {
            // Copying to a local keeps the null check and the invocation on the same delegate,
            // even if a handler is removed concurrently.
            var handler = m_categoryFilterChangedEvent;
            if (handler != null)
            {
                handler(this, new CategoryFilterChangedEventArgs(oldCategoryFilter, newCategoryFilter));
            }
        }

        #endregion

        #region Trace Methods

        #region Verbose
        /// <summary>
        /// Trace a verbose message.
        /// </summary>
        /// <param name="message">The message string to add to the trace.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("TRACE")]
        public void TraceVerbose(string message)
        {
            // Only when the bit is clear can the message go to the in-memory buffer. A message is
            // never written to both the provider and the buffer.
            if ((m_categoryFilter & TraceCategoryIds.Verbose) != 0)
            {
                m_provider.TraceVerbose(message);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                // Increment yields 1 on the first call, so slot 0 is written last in each lap.
                // With size 100, call 101 wraps to slot 1. When the counter passes int.MaxValue it
                // goes negative and the remainder is negative.
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(m_provider, TraceCategory.Verbose, message, null);
            }
        }

        /// <summary>
        /// Traces a verbose message.
        /// </summary>
        /// <param name="format">A composite format string.</param>
        /// <param name="args">An object array that contains zero or more objects to format.</param>
        /// <remarks>
        /// Uses <see cref="string.Format(string, object[])" /> to format the message.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("TRACE")]
        public void TraceVerbose(string format, params Object[] args)
        {
            if ((m_categoryFilter & TraceCategoryIds.Verbose) != 0)
            {
                m_provider.TraceVerbose(format, args);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                // Format and args are stored unformatted. Formatting is deferred and never paid
                // for on this path.
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(m_provider, TraceCategory.Verbose, format, args);
            }
        }
        #endregion

        #region Information

        /// <summary>
        /// Traces a informational message.
        /// </summary>
        /// <param name="message">The message.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("TRACE")]
        public void TraceInformation(string message)
        {
            if ((m_categoryFilter & TraceCategoryIds.Information) != 0)
            {
                m_provider.TraceInformation(message);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                // Same ring-buffer write as the verbose overloads, tagged Information.
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(m_provider, TraceCategory.Information, message, null);
            }
        }


        /// <summary>
        /// Traces a informational message.
        /// </summary>
        /// <param name="format">A composite format string.</param>
        /// <param name="args">An object array that contains zero or more objects to format.</param>
        /// <remarks>
        /// Uses <see cref="string.Format(string, object[])" /> to format the message.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("TRACE")]
        public void TraceInformation(string format, params Object[] args)
        {
            if ((m_categoryFilter & TraceCategoryIds.Information) != 0)
            {
                m_provider.TraceInformation(format, args);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(m_provider, TraceCategory.Information, format, args);
            }
        }
        #endregion

        #region Warning

        /// <summary>
        /// Traces a warning message.
        /// </summary>
        /// <param name="message">The message.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("TRACE")]
        public void TraceWarning(string message)
        {
            if ((m_categoryFilter & TraceCategoryIds.Warning) != 0)
            {
                m_provider.TraceWarning(message);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                // Same ring-buffer write, tagged Warning.
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(m_provider, TraceCategory.Warning, message, null);
            }
        }

        /// <summary>
        /// Traces a warning message.
        /// </summary>
        /// <param name="format">A composite format string.</param>
        /// <param name="args">An object array that contains zero or more objects to format.</param>
        /// <remarks>
        /// Uses <see cref="string.Format(string, object[])" /> to format the message.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("TRACE")]
        public void TraceWarning(string format, params Object[] args)
        {
            if ((m_categoryFilter & TraceCategoryIds.Warning) != 0)
            {
                m_provider.TraceWarning(format, args);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(m_provider, TraceCategory.Warning, format, args);
            }
        }
        #endregion

        #region Error

        /// <summary>
        /// Traces a error message.
        /// </summary>
        /// <param name="message">The message.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("TRACE")]
        public void TraceError(string message)
        {
            if ((m_categoryFilter & TraceCategoryIds.Error) != 0)
            {
                m_provider.TraceError(message);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                // Same ring-buffer write, tagged Error.
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(m_provider, TraceCategory.Error, message, null);
            }
        }

        /// <summary>
        /// Traces a Error  message.
        /// </summary>
        /// <param name="format">A composite format string.</param>
        /// <param name="args">An object array that contains zero or more objects to format.</param>
        /// <remarks>
        /// Uses <see cref="string.Format(string, object[])" /> to format the message.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("TRACE")]
        public void TraceError(string format, params Object[] args)
        {
            if ((m_categoryFilter & TraceCategoryIds.Error) != 0)
            {
                m_provider.TraceError(format, args);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(m_provider, TraceCategory.Error, format, args);
            }
        }
        #endregion

        #region EntryExit

        /// <summary>
        /// Traces the entry into a method.
        /// </summary>
        /// <param name="message">The message (valid only for first call to TraceEntry)</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("TRACE")]
        public void TraceEntry([CallerMemberName] string message = "")
        {
            if ((m_categoryFilter & TraceCategoryIds.EntryExit) != 0)
            {
                // The prefix is added here, so the provider receives "Enter: name" for a plain
                // message.
                m_provider.TraceEntryExit("Enter: " + message);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(m_provider, TraceCategory.EntryExit, "Enter: " + message, null);
            }
        }

        /// <summary>
        /// Traces the entry into a method.
        /// </summary>
        /// <param name="format">A composite format string.</param>
        /// <param name="args">An object array that contains zero or more objects to format.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("TRACE")]
        public void TraceEntry(string format, params Object[] args)
        {
            if ((m_categoryFilter & TraceCategoryIds.EntryExit) != 0)
            {
                // The prefix is joined to the format string, not to the formatted result, so
                // braces in the prefix would be treated as format items.
                m_provider.TraceEntryExit("Enter: " + format, args);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(m_provider, TraceCategory.EntryExit, "Enter: " + format, args);
            }
        }

        /// <summary>
        /// Traces the exit from a method.
        /// </summary>
        /// <param name="message">The message (valid only for first call to TraceExit)</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("TRACE")]
        public void TraceExit(string message)
        {
            if ((m_categoryFilter & TraceCategoryIds.EntryExit) != 0)
            {
                m_provider.TraceEntryExit("Exit: " + message);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(m_provider, TraceCategory.EntryExit, "Exit: " + message, null);
            }
        }

        /// <summary>
        /// Traces the exit from a method.
        /// </summary>
        /// <param name="format">A composite format string.</param>
        /// <param name="args">An object array that contains zero or more objects to format.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [Conditional("TRACE")]
        public void TraceExit(string format, params Object[] args)
        {
            if ((m_categoryFilter & TraceCategoryIds.EntryExit) != 0)
            {
                m_provider.TraceEntryExit("Exit: " + format, args);
            }
            else if (InMemoryTracing.s_isOn)
            {
                InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(m_provider, TraceCategory.EntryExit, "Exit: " + format, args);
            }
        }

        /// <summary>
        /// Traces the entry into a message.
        /// Traces the exit from the same method when the returned object is disposed, usually via using.
        /// </summary>
        /// <param name="message">
        /// The message. If not passed, doesn't carry over from TraceEntry to TraceExit. <br />
        /// Use the following overload of TraceEntryExit to carry over a message through logic that doesn't yet support EntryExit.
        /// </param>
        /// <returns>A tracker object for use in a using statement. Dispose the object to trace the exit from the method.</returns>
        /// <seealso cref="TraceEntryExit(string, object[])"/>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public EntryExitTracker TraceEntryExit([CallerMemberName] string message = "")
        {
            // Unlike the plain Trace methods, this method has no Conditional attribute because it
            // returns a value. Callers may get null, and a using statement handles null.
            if ((m_categoryFilter & TraceCategoryIds.EntryExit) != 0)
            {
                m_provider.TraceEntryExit("Enter: " + message);
                // The formatted message is kept so the tracker can write the matching exit line on
                // Dispose.
                return new TraceProviderEntryExit(m_provider, message);
            }
            else if (InMemoryTracing.s_isOnWithEntryExit)
            {
                // Checks s_isOnWithEntryExit rather than s_isOn. Buffering entry/exit here needs
                // its own switch.
                return new InMemoryEntryExit(m_provider, message);
            }
            // Returns null when neither the provider nor the buffer wants entry/exit, so no
            // allocation is made.
            return null;
        }

        /// <summary>
        /// Traces the entry into a message.
        /// Traces the exit from the same method when the returned object is disposed, usually via using.
        /// </summary>
        /// <param name="format">A composite format string.</param>
        /// <param name="args">An object array that contains zero or more objects to format.</param>
        /// <returns>A tracker object for use in a using statement. Dispose the object to trace the exit from the method.</returns>
        /// <remarks>
        /// Carries over the message formatted in TraceEntry to the call to TraceExit when the returned object is disposed without extra heap allocation.<br />
        /// Exception message formatting is currently deferred until the call to TraceEntry to minimize the common overhead.
        /// </remarks>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public EntryExitTracker TraceEntryExit(string format, params Object[] args)
        {
            if ((m_categoryFilter & TraceCategoryIds.EntryExit) != 0)
            {
                // A null format provider means the current culture is used. Formatting happens
                // only when the category is enabled.
                string message = string.Format(null, format, args);
                m_provider.TraceEntryExit("Enter: " + message);
                return new TraceProviderEntryExit(m_provider, message);
            }
            else if (InMemoryTracing.s_isOnWithEntryExit)
            {
                // Keeps format and args unformatted for the buffer.
                return new InMemoryEntryExit(m_provider, format, args);
            }
            return null;
        }
        #endregion

        #region Performance
        /// <summary>
        /// Traces the performance of a method until the returned object is disposed, usually via using.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>A tracker object for use in a using statement. Dispose the object to trace the performance of the method.</returns>
        /// <seealso cref="PerformanceTracker.Stop"/>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public PerformanceTracker TracePerformance(string message)
        {
            // Returns a running stopwatch tracker. Disposing it reports the elapsed time.
            if ((m_categoryFilter & TraceCategoryIds.Performance) != 0)
            {
                return new TraceProviderStopwatch(m_provider, message);
            }
            else if (InMemoryTracing.s_isOnWithPerformance)
            {
                return new InMemoryStopwatch(m_provider, message);
            }
            // Returns null when neither the provider nor the buffer wants performance data. A
            // using statement on null does nothing.
            return null;
        }

        /// <summary>
        /// Traces the performance of a method until the returned object is disposed, usually via using.
        /// </summary>
        /// <param name="format">A composite format string.</param>
        /// <param name="args">An object array that contains zero or more objects to format.</param>
        /// <returns>A tracker object for use in a using statement. Dispose the object to trace the performance of the method.</returns>
        /// <seealso cref="PerformanceTracker.Stop"/>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public PerformanceTracker TracePerformance(string format, params Object[] args)
        {
            if ((m_categoryFilter & TraceCategoryIds.Performance) != 0)
            {
                return new TraceProviderStopwatch(m_provider, format, args);
            }
            else if (InMemoryTracing.s_isOnWithPerformance)
            {
                return new InMemoryStopwatch(m_provider, format, args);
            }
            return null;
        }

        /// <summary>
        /// Traces the performance of a method until the returned object is disposed, usually via using.
        /// </summary>
        /// <param name="postStopAction">Optional action to apply on how to update the elapsed time when a tracker is stopped</param>
        /// <returns>A tracker object for use in a using statement. Dispose the object to trace the performance of the method.</returns>
        /// <seealso cref="PerformanceTracker.Stop"/>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public PerformanceTracker TracePerformance(PostStopAction postStopAction)
        {
            if ((m_categoryFilter & TraceCategoryIds.Performance) != 0)
            {
                // The post-stop action is passed to the tracker to adjust the elapsed time when it
                // stops.
                return new TraceProviderStopwatch(m_provider, postStopAction);
            }
            else if (InMemoryTracing.s_isOnWithPerformance)
            {
                return new InMemoryStopwatch(m_provider, postStopAction);
            }
            return null;
        }
        #endregion

        #endregion

    }
}
