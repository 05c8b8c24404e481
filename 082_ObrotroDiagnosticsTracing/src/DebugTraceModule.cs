// This is the base class for modules.

namespace Obrotro.Diagnostics.Tracing
{
    using Configuration = System.Configuration.Configuration;
    using CallerMemberNameAttribute = System.Runtime.CompilerServices.CallerMemberNameAttribute;
    using AggressiveInlining = System.Runtime.CompilerServices.MethodImplOptions;
    using Type = System.Type;
    using EventHandler = System.EventHandler<CategoryFilterChangedEventArgs>;
    using Interlocked = System.Threading.Interlocked;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System;

    /// <summary>
    ///   Base class for modules.</summary>
    public class DebugTraceModule
    {
        TraceCategoryIds m_categoryFilter = TraceCategoryIds.All;

        EventHandler m_categoryFilterChanged;

        /// <summary>
        ///   Gets the category filter.</summary>
        public TraceCategoryIds CategoryFilter
        {
            get { return m_categoryFilter; }
        }

        ITraceProvider m_provider;

        string m_moduleName;
        string m_moduleGuid;

        Configuration m_configuration;

        /// <summary>
        ///   Gets or sets the <see cref="TraceProvider"/> for a module
        ///   (assuming an instance of class <see cref="InMemoryTraceListener"/>
        ///   has been supplied to the <see cref="TraceProviderFactory"/>).</summary>
        /// <remarks>
        ///   <para>Setting the provider to a new instanceof class <see cref="InMemoryTraceListener"/>
        ///   has the effect of redirecting trace output to memory, so that any process hosting
        ///   a module may consume its trace output with something other than tve McIL trace
        ///   collector application, or it may simply ignore the trace output.</para></remarks>
        public ITraceProvider TraceProvider
        {
            get { return m_provider; }
            set
            {
                if (value == null)
                {
                    // This is a reset from the InMemoryTraceListener back to the provider constructed in this object.

                    ITraceProvider p = TraceProviderFactory.CreateProvider( m_moduleName, m_moduleGuid, 
                        InitCategoryFilter, ChangeCategoryFilter, m_configuration );

                    // Atomically copy.
#pragma warning disable 0420
                    Interlocked.Exchange(ref m_provider, p);
#pragma warning restore 0420
                }
                else
                {
                    // Before switching to the new provider, we should turn off old one.
                    CtxTraceListener constructedProvider = m_provider as CtxTraceListener;
                    if (constructedProvider != null)
                    {
                        constructedProvider.SetChangeCategoryFilterCallback(null);
                    }
                    // All subsequent calls from clients will go to the new provider.

                    CtxTraceListener newProvider = value as CtxTraceListener;
                    if (newProvider != null)
                    {
                        newProvider.SetChangeCategoryFilterCallback( ChangeCategoryFilter );
                    }

                    m_provider = value;
                }
            }
        }

        /// <summary>
        ///   Notifies the listeners when a <see cref="TraceProvider"/> changes its <see cref="CategoryFilter"/>.</summary>
        public event EventHandler CategoryFilterChanged
        {
            add
            {
                EventHandler original = m_categoryFilterChanged;
                EventHandler current;
                do
                {
                    current = original;
                    EventHandler updated = (EventHandler)Delegate.Combine(current, value);
#pragma warning disable 0420
                    original = Interlocked.CompareExchange(ref m_categoryFilterChanged, updated, current);
#pragma warning restore 0420
                }
                while (original != current);
            }
            remove
            {
                EventHandler original = m_categoryFilterChanged;
                EventHandler current;
                do
                {
                    current = original;
                    EventHandler updated = (EventHandler)Delegate.Remove(current, value);
#pragma warning disable 0420
                    original = Interlocked.CompareExchange(ref m_categoryFilterChanged, updated, current);
#pragma warning restore 0420
                }
                while (original != current);
            }
        }

        /// <returns>A <see cref="NullProvider"/> instance,
        ///         which is used in AppDomain forwarders.</returns>
        public ITraceProvider NewAppDomainForwarder()
        {
            return new NullProvider();
        }

        /// <summary>
        ///   This constructor used by generated code in DebugTraceModule instances for modules.</summary>
        public DebugTraceModule()
        {
            m_moduleGuid = null;
            m_moduleName = null;
        }

        public DebugTraceModule(Type traceModuleInstallerType)
        {
        }

        public DebugTraceModule(Type traceModuleInstallerType, Configuration appConfig)
        {
            m_configuration = appConfig;
        }

        public DebugTraceModule(string moduleName)
        {
        }

        public DebugTraceModule(string moduleName, Configuration appConfig)
        {
            m_configuration = appConfig;
        }

        public DebugTraceModule(string moduleName, string moduleGuid)
        {
        }

        public DebugTraceModule(string moduleName, string moduleGuid, Configuration appConfig)
        {
            m_configuration = appConfig;
        }

        public DebugTraceModule(Type traceModuleInstallerType, SettingGetter settingGetter)
        {
        }

        public DebugTraceModule(string moduleName, SettingGetter settingGetter)
        {
        }

        public DebugTraceModule(string moduleName, string moduleGuid, SettingGetter settingGetter)
        {
        }

        public DebugTraceModule(string moduleName, string moduleGuid, Configuration configuration,
            SettingInterceptor settingInterceptor, string providerTypeName = null)
        {
        }

        public DebugTraceModule(ITraceProvider provider)
        {
        }

        void InitCategoryFilter(TraceCategoryIds categoryFilter)
        {
        }

        void ChangeCategoryFilter(ITraceProvider provider, TraceCategoryIds categoryFilter)
        {
        }

        protected virtual void OnCategoryFilterChanged(TraceCategoryIds oldCategoryFilter, TraceCategoryIds newCategoryFilter)
        {
            EventHandler e = m_categoryFilterChanged;
            if (e != null)
            {
                e(this, new CategoryFilterChangedEventArgs(oldCategoryFilter, newCategoryFilter));
            }
        }

        [MethodImpl(AggressiveInlining.AggressiveInlining)]
        [Conditional("DEBUG")]
        public void TraceVerbose(string message)
        {
#pragma warning disable 0420
            if ((m_categoryFilter & TraceCategoryIds.Verbose) != 0)
            {
                m_provider.TraceVerbose(message);
            }
            else
            {
                if (InMemoryTracing.s_isOn)
                {
                    InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                    buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                        m_provider, TraceCategory.Verbose, message, null);
                }
            }
#pragma warning restore 0420
        }

        [MethodImpl(AggressiveInlining.AggressiveInlining)]
        [Conditional("DEBUG")]
        public void TraceVerbose(string format, params object[] args)
        {
#pragma warning disable 0420
            if ((m_categoryFilter & TraceCategoryIds.Verbose) != 0)
            {
                m_provider.TraceVerbose(format, args);
            }
            else
            {
                if (InMemoryTracing.s_isOn)
                {
                    InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                    buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                        m_provider, TraceCategory.Verbose, format, args);
                }
            }
#pragma warning restore 0420
        }
        
        [MethodImpl(AggressiveInlining.AggressiveInlining)]
        [Conditional("DEBUG")]
        public void TraceInformation(string message)
        {
#pragma warning disable 0420
            if ((m_categoryFilter & TraceCategoryIds.Information) != 0)
            {
                m_provider.TraceInformation(message);
            }
            else
            {
                if (InMemoryTracing.s_isOn)
                {
                    InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                    buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                        m_provider, TraceCategory.Information, message, null);
                }
            }
#pragma warning restore 0420
        }

        [MethodImpl(AggressiveInlining.AggressiveInlining)]
        [Conditional("DEBUG")]
        public void TraceInformation(string format, params object[] args)
        {
#pragma warning disable 0420
            if ((m_categoryFilter & TraceCategoryIds.Information) != 0)
            {
                m_provider.TraceInformation(format, args);
            }
            else
            {
                if (InMemoryTracing.s_isOn)
                {
                    InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                    buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                        m_provider, TraceCategory.Information, format, args);
                }
            }
#pragma warning restore 0420
        }

        [MethodImpl(AggressiveInlining.AggressiveInlining)]
        [Conditional("DEBUG")]
        public void TraceWarning(string message)
        {
#pragma warning disable 0420
            if ((m_categoryFilter & TraceCategoryIds.Warning) != 0)
            {
                m_provider.TraceWarning(message);
            }
            else
            {
                if (InMemoryTracing.s_isOn)
                {
                    InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                    buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                        m_provider, TraceCategory.Warning, message, null);
                }
            }
#pragma warning restore 0420
        }

        [MethodImpl(AggressiveInlining.AggressiveInlining)]
        [Conditional("DEBUG")]
        public void TraceWarning(string format, params object[] args)
        {
#pragma warning disable 0420
            if ((m_categoryFilter & TraceCategoryIds.Warning) != 0)
            {
                m_provider.TraceWarning(format, args);
            }
            else
            {
                if (InMemoryTracing.s_isOn)
                {
                    InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                    buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                        m_provider, TraceCategory.Warning, format, args);
                }
            }
#pragma warning restore 0420
        }

        [MethodImpl(AggressiveInlining.AggressiveInlining)]
        [Conditional("DEBUG")]
        public void TraceError(string message)
        {
#pragma warning disable 0420
            if ((m_categoryFilter & TraceCategoryIds.Error) != 0)
            {
                m_provider.TraceError(message);
            }
            else
            {
                if (InMemoryTracing.s_isOn)
                {
                    InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                    buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                        m_provider, TraceCategory.Error, message, null);
                }
            }
#pragma warning restore 0420
        }

        [MethodImpl(AggressiveInlining.AggressiveInlining)]
        [Conditional("DEBUG")]
        public void TraceError(string format, params object[] args)
        {
#pragma warning disable 0420
            if ((m_categoryFilter & TraceCategoryIds.Error) != 0)
            {
                m_provider.TraceError(format, args);
            }
            else
            {
                if (InMemoryTracing.s_isOn)
                {
                    InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                    buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                        m_provider, TraceCategory.Error, format, args);
                }
            }
#pragma warning restore 0420
        }

        [MethodImpl(AggressiveInlining.AggressiveInlining)]
        [Conditional("DEBUG")]
        public void TraceEntry([CallerMemberName] string message = "")
        {
#pragma warning disable 0420
            if ((m_categoryFilter & TraceCategoryIds.EntryExit) != 0)
            {
                m_provider.TraceEntryExit("Enter: " + message);
            }
            else
            {
                if (InMemoryTracing.s_isOn)
                {
                    InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                    buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                        m_provider, TraceCategory.EntryExit, "Enter: " + message, null);
                }
            }
#pragma warning restore 0420
        }

        [MethodImpl(AggressiveInlining.AggressiveInlining)]
        [Conditional("DEBUG")]
        public void TraceEntry(string format, params object[] args)
        {
#pragma warning disable 0420
            if ((m_categoryFilter & TraceCategoryIds.EntryExit) != 0)
            {
                m_provider.TraceEntryExit("Enter: " + format, args);
            }
            else
            {
                if (InMemoryTracing.s_isOn)
                {
                    InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                    buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                        m_provider, TraceCategory.EntryExit, "Enter: " + format, args);
                }
            }
#pragma warning restore 0420
        }

        [MethodImpl(AggressiveInlining.AggressiveInlining)]
        [Conditional("DEBUG")]
        public void TraceExit(string message)
        {
#pragma warning disable 0420
            if ((m_categoryFilter & TraceCategoryIds.EntryExit) != 0)
            {
                m_provider.TraceEntryExit("Exit: " + message);
            }
            else
            {
                if (InMemoryTracing.s_isOn)
                {
                    InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                    buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                        m_provider, TraceCategory.EntryExit, "Exit: " + message, null);
                }
            }
#pragma warning restore 0420
        }

        [MethodImpl(AggressiveInlining.AggressiveInlining)]
        [Conditional("DEBUG")]
        public void TraceExit(string format, params object[] args)
        {
#pragma warning disable 0420
            if ((m_categoryFilter & TraceCategoryIds.EntryExit) != 0)
            {
                m_provider.TraceEntryExit("Exit: " + format, args);
            }
            else
            {
                if (InMemoryTracing.s_isOn)
                {
                    InMemoryTracingBuffer buffer = InMemoryTracing.s_buffer;
                    buffer.Records[Interlocked.Increment(ref buffer.Slot) % InMemoryTracing.s_bufferSize].Load(
                        m_provider, TraceCategory.EntryExit, "Exit: " + format, args);
                }
            }
#pragma warning restore 0420
        }

        [MethodImpl(AggressiveInlining.AggressiveInlining)]
        public EntryExitTracker TraceEntryExit([CallerMemberName] string message = "")
        {
            return null;
        }

        [MethodImpl(AggressiveInlining.AggressiveInlining)]
        public EntryExitTracker TraceEntryExit(string format, params object[] args)
        {
            return null;
        }

        [MethodImpl(AggressiveInlining.AggressiveInlining)]
        public PerformanceTracker TracePerformance(string message)
        {
            return null;
        }

        [MethodImpl(AggressiveInlining.AggressiveInlining)]
        public PerformanceTracker TracePerformance(string format, params object[] args)
        {
            return null;
        }

        [MethodImpl(AggressiveInlining.AggressiveInlining)]
        public PerformanceTracker TracePerformance(PostStopAction postStopAction)
        {
            return null;
        }
    }
}
