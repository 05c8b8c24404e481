/*
 * Abstract trace listener that routes every Write, WriteLine, TraceEvent and TraceData overload
 * through the optional Filter and then into the abstract ListenerWrite, with the event converted
 * to a TraceCategory. Instances register under their module name in a static table of weak
 * references, so a later instance with the same name and type can copy the state of a live earlier
 * one. Setup is lazy: InitializeListenerIfNeeded either copies that state or calls
 * InitializeProvider. InitializeProvider sets the module GUID and Enabled from settings and hooks
 * AppDomain shutdown events to Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Diagnostics.Contracts;

namespace Obrotro.Diagnostics.Tracing
{
    public abstract class CtxTraceListener : TraceListener, ITraceProviderInfo
    {
        protected const string EnabledAttribute = "enabled";
        protected internal const string ModuleGuidAttribute = "moduleGuid";
        /// <summary>
        /// Process main-module file name; used as the source for the Write and WriteLine overloads,
        /// which receive none from the caller.
        /// </summary>
        private readonly string m_source = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
        /// <summary>
        /// Passed to string.Format in place of a null args array.
        /// </summary>
        private readonly object[] EmptyArgs = new object[0];

        /// <summary>
        /// Guards lazy initialization and disposal; Dispose takes this lock before the s_instances
        /// lock.
        /// </summary>
        protected internal readonly object SyncRoot = new object();
        protected bool m_initialized;
        protected internal string m_moduleName;
        protected string m_moduleGuid;

        public abstract void ListenerWrite(TraceEventCache eventCache, string source, TraceCategory traceCategory, string message);

        public bool Enabled { get; set; }

        public virtual string ModuleName
        {
            get
            {
                return m_moduleName;
            }
        }

        public virtual string ModuleGuid
        {
            get
            {
                return m_moduleGuid;
            }
        }

        protected CtxTraceListener() { }
        /// <summary>
        /// TraceListener's constructor stores the name, and it is registered at once; the
        /// parameterless constructor leaves m_moduleName null until InitializeProvider runs.
        /// </summary>
        protected CtxTraceListener(string name) : base(name)
        {
            SetModuleName(name);
        }

        /// <summary>
        /// Only "enabled" is declared here; subclasses can override to add their own attributes.
        /// </summary>
        protected override string[] GetSupportedAttributes()
        {
            return new[] {EnabledAttribute};
        }

        internal string[] InternalGetSupportedAttributes()
        {
            return GetSupportedAttributes();
        }

        /// <summary>
        /// Resets the module name from Name, reads settings through settingGetter, and returns this
        /// so the call can be chained. A null setting falls back to a default: a GUID derived from
        /// Name for moduleGuid, and true for enabled. For enabled, text bool.TryParse rejects (for
        /// example "yes") also gives true, while "False" gives false.
        /// </summary>
        protected internal virtual CtxTraceListener InitializeProvider(SettingGetter settingGetter, bool isListener)
        {
            if(settingGetter == null)
            {
                throw new ArgumentNullException("settingGetter");
            }

            SetModuleName(Name);

            var context = new SettingGetterContext {Provider = this};

            // Initialize ModuleGuid (Must come before Enabled)
            var val = settingGetter(context, ModuleGuidAttribute);
            if(val != null)
            {
                m_moduleGuid = val;
            }
            else
            {
                // If it is not defined, a GUID derived from the name is used
                m_moduleGuid = Rfc4122.GenerateGuidFromName(Name).ToString();
            }

            // Set before Enabled is read, so once InitializeListenerIfNeeded reaches this point it
            // treats the listener as initialized.
            m_initialized = true;

            val = settingGetter(context, EnabledAttribute);
            if(val == null)
            {
                Enabled = true;
            }
            else
            {
                bool bEnabled;
                Enabled = bool.TryParse(val , out bEnabled) ? bEnabled : true;
            }

            // Each call subscribes another three handlers, one per event.
            SubscribeDisposeOnExit();
            return this;
        }

        #region Private

        /// <summary>
        /// Maps module name to the listener registered for it. The references are weak, created
        /// with trackResurrection true, so the table does not keep listeners alive. Every access
        /// locks the dictionary itself.
        /// </summary>
        private readonly static Dictionary<string , WeakReference> s_instances = new Dictionary<string , WeakReference>();

        #endregion

        #region ctor & helpers

        /// <summary>
        /// Each handler calls Dispose and sends any exception it throws to
        /// TraceModules.System.TraceError, so the exception is traced and not rethrown from the
        /// event.
        /// </summary>
        private void SubscribeDisposeOnExit()
        {
            AppDomain.CurrentDomain.UnhandledException += ( sender , e ) =>
                {
                    try
                    {
                        Dispose();
                    }
                    catch ( Exception ex )
                    {
                        TraceModules.System.TraceError( ex.ToString() );
                    }
                };
            AppDomain.CurrentDomain.DomainUnload += ( sender , e ) =>
                {
                    try
                    {
                        Dispose();
                    }
                    catch ( Exception ex )
                    {
                        TraceModules.System.TraceError( ex.ToString() );
                    }
                };
            AppDomain.CurrentDomain.ProcessExit += ( sender , e ) =>
                {
                    try
                    {
                        Dispose();
                    }
                    catch ( Exception ex )
                    {
                        TraceModules.System.TraceError( ex.ToString() );
                    }
                };
        }

        /// <summary>
        /// The finalizer passes false, so the registry entry is not removed and only base cleanup
        /// runs.
        /// </summary>
        ~CtxTraceListener()
        {
            Dispose( false );
        }

        /// <summary>
        /// On an explicit dispose the IsDisposed check under SyncRoot lets the body run only once
        /// per instance. It removes the entry for m_moduleName from s_instances. If that removal
        /// fails, the error is traced and the listener is still marked disposed.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                lock (SyncRoot)
                {
                    if ( !IsDisposed )
                    {
                        try
                        {
                            if ( m_moduleName != null )
                                lock ( s_instances )
                                    s_instances.Remove( m_moduleName );
                        }
                        catch ( Exception ex )
                        {
                            TraceModules.System.TraceError( ex.ToString() );
                        }
                        m_isDisposed = true;
                    }
                }
            }

            base.Dispose( disposing );
        }

        public bool IsDisposed
        {
            get
            {
                return m_isDisposed;
            }
        }
        // Do not use explicitly! Invoked via lock (SyncRoot) only!
        private bool m_isDisposed;

        #endregion

        #region Placeholder handling

        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        protected internal void InitializeListenerIfNeeded () 
        {
            if (m_initialized)
                return;

            lock (SyncRoot)
            {
                if (m_initialized) // other thread already initialized everything
                    return;

                try
                {
                    var listenerType = GetType();
                    CtxTraceListener previousListener;
                    // Reuse happens only when a live instance is registered under the same Name
                    // and has exactly the same runtime type. The instance fields reflection
                    // returns for that type are copied from it onto this one; otherwise settings
                    // are read from the configuration Attributes.
                    if (LookupInstance(Name, out previousListener) && previousListener.GetType() == listenerType)
                    {
                        var fields = listenerType.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                        foreach (var field in fields)
                        {
                            field.SetValue(this, field.GetValue(previousListener));
                        }
                    }
                    else
                    {
                        InitializeProvider((obj, key) =>
                            {
                                return Attributes[key];
                            }, true
                            );
                    }
                }
                catch
                {
                    // An exception when creating a listener must not "disable" the listener
                    // initialization will be retried with the next event
                    Enabled = false;
                }
            }
        }

        // Delay the initialization of a provider, and do it only when needed
        public override void Flush()
        {
            // Flush only triggers initialization; nothing is written.
            InitializeListenerIfNeeded();
        }

        /// <summary>
        /// No-op hook here, and CategoryFilter reports every category; subclasses can override
        /// both.
        /// </summary>
        protected internal virtual void SetChangeCategoryFilterCallback(ChangeCategoryFilter changeCategoryFilter)
        {
        }
        protected internal virtual TraceCategoryIds CategoryFilter
        {
            get
            {
                return TraceCategoryIds.All;
            }
        }

        #endregion

        #region TraceListener virtual implementation

        // Infrastructure "requirements"
        public override void Write(object o)
        {
            // The object overloads reject null before filtering; the string overloads pass a null
            // message on.
            if(o == null)
            {
                throw new ArgumentNullException("o");
            }

            if(Filter != null && !Filter.ShouldTrace(null , "" , TraceEventType.Verbose , 0 , null , null , o , null))
            {
                return;
            }

            // This overload maps to Information, while WriteLine(object) maps to Verbose.
            ListenerWrite(null, m_source, TraceCategory.Information , o.ToString());
        }

        public override void Write(string message)
        {
            if(Filter != null && !Filter.ShouldTrace(null , "" , TraceEventType.Verbose , 0 , message , null , null , null))
            {
                return;
            }

            ListenerWrite(null, m_source, TraceCategory.Verbose, message);
        }

        public override void Write(object o , string category)
        {
            if(o == null)
            {
                throw new ArgumentNullException("o");
            }
            // The category string becomes a TraceCategory; its EventType is what the filter
            // checks.
            var trcCategory = new TraceCategory(category);

            if(Filter != null && !Filter.ShouldTrace(null , "" , trcCategory.EventType , 0 , null , null , o , null))
            {
                return;
            }

            ListenerWrite(null, m_source, trcCategory , o.ToString());
        }

        public override void Write(string message , string category)
        {
            var trcCategory = new TraceCategory(category);

            if(Filter != null && !Filter.ShouldTrace(null , "" , trcCategory.EventType , 0 , message , null , null , null))
            {
                return;
            }

            ListenerWrite(null, m_source, trcCategory , message);
        }

        public override void WriteLine(object o)
        {
            if(o == null)
            {
                throw new ArgumentNullException("o");
            }

            if(Filter != null && !Filter.ShouldTrace(null , "" , TraceEventType.Verbose , 0 , null , null , o , null))
            {
                return;
            }

            ListenerWrite(null, m_source, TraceCategory.Verbose, o.ToString());
        }

        public override void WriteLine(string message)
        {
            if(Filter != null && !Filter.ShouldTrace(null , "" , TraceEventType.Verbose , 0 , message , null , null , null))
            {
                return;
            }

            ListenerWrite(null, m_source, TraceCategory.Verbose, message);
        }

        public override void WriteLine(object o , string category)
        {
            if(o == null)
            {
                throw new ArgumentNullException("o");
            }
            var trcCategory = new TraceCategory(category);

            if(Filter != null && !Filter.ShouldTrace(null , "" , trcCategory.EventType , 0 , null , null , o , null))
            {
                return;
            }

            ListenerWrite(null, m_source, trcCategory , o.ToString());
        }

        public override void WriteLine(string message , string category)
        {
            var trcCategory = new TraceCategory(category);

            if(Filter != null && !Filter.ShouldTrace(null , "" , trcCategory.EventType , 0 , message , null , null , null))
            {
                return;
            }

            ListenerWrite(null, m_source, trcCategory , message);
        }

        public override void TraceEvent(TraceEventCache eventCache , string source , TraceEventType eventType , int id)
        {
            if(Filter != null && !Filter.ShouldTrace(eventCache , source , eventType , id , "" , null , null , null))
            {
                return;
            }

            // With no message text, the event id alone is written, for example "42".
            ListenerWrite(eventCache, source , FromTraceEventType(eventType) , id.ToString((IFormatProvider)null));
        }

        public override void TraceEvent(TraceEventCache eventCache , string source , TraceEventType eventType , int id , string message)
        {
            if(Filter != null && !Filter.ShouldTrace(eventCache , source , eventType , id , message , null , null , null))
            {
                return;
            }

            ListenerWrite(eventCache, source , FromTraceEventType(eventType) , message);
        }

        public override void TraceEvent(TraceEventCache eventCache , string source , TraceEventType eventType , int id , string format , params object[] args)
        {
            if(Filter != null && !Filter.ShouldTrace(eventCache , source , eventType , id , format , args , null , null))
            {
                return;
            }

            // Formatting happens only after the filter passes, with no format provider given.
            ListenerWrite(eventCache, source , FromTraceEventType(eventType) , string.Format(null , format , args ?? EmptyArgs));
        }

        public override void TraceData(TraceEventCache eventCache , string source , TraceEventType eventType , int id , object data)
        {
            if(data == null)
            {
                throw new ArgumentNullException("data");
            }

            if(Filter != null && !Filter.ShouldTrace(eventCache , source , eventType , id , null , null , data , null))
            {
                return;
            }

            // Written as "data (id)"; for example, data "disk full" with id 5 gives "disk full
            // (5)".
            ListenerWrite(eventCache, source , FromTraceEventType(eventType) , string.Format(null , "{0} ({1})" , data.ToString() , id));
        }

        public override void TraceData(TraceEventCache eventCache , string source , TraceEventType eventType , int id , params object[] data)
        {
            if(data == null)
            {
                throw new ArgumentNullException("data");
            }

            if(Filter != null && !Filter.ShouldTrace(eventCache , source , eventType , id , null , null , null , data))
            {
                return;
            }

            // Builds "(id) {item, item, ...}". For example, id 7 with data { "x", 3 } goes "(7) {"
            // then "x", then ", " and "3"; the loop stops when i reaches Length, giving "(7) {x,
            // 3}".
            var sb = new StringBuilder("(");
            sb.Append(id.ToString((IFormatProvider)null) );
            sb.Append(") {");
            int i = 0;
            do
            {
                sb.Append(data[i].ToString());
                if ((++i) == data.Length) 
                    break;
                sb.Append(", ");
            } while (true);
            sb.Append("}");

            ListenerWrite(eventCache, source , FromTraceEventType(eventType) , sb.ToString());
        }



        /// <summary>
        /// Critical, Error, Warning and Verbose map to the matching category. Every other value,
        /// such as Information, Start, Stop, Suspend, Resume or Transfer, becomes Information.
        /// </summary>
        private static TraceCategory FromTraceEventType(TraceEventType traceEventType)
        {
            switch(traceEventType)
            {
                case TraceEventType.Critical:
                    return TraceCategory.Critical;

                case TraceEventType.Error:
                    return TraceCategory.Error;

                case TraceEventType.Warning:
                    return TraceCategory.Warning;

                case TraceEventType.Verbose:
                    return TraceCategory.Verbose;

                default : 
                    return TraceCategory.Information;
            }
        }

        #endregion

        #region Installer extension for provider and listener

        /// <summary>
        /// Empty hooks that subclasses can override to run install or uninstall steps.
        /// </summary>
        protected internal virtual void Install(IInstallerLogger logger)
        {
        }
        protected internal virtual void Uninstall(IInstallerLogger logger)
        {
        }

        /// <summary>
        /// The first instance registered under a name stays in the table; a later one with the same
        /// name is not added here, and only ReplaceInstance overwrites the entry.
        /// </summary>
        private void SetModuleName(string moduleName)
        {
            m_moduleName = moduleName;

            lock (s_instances)
            {
                if (!s_instances.ContainsKey(m_moduleName))
                    s_instances.Add(m_moduleName, new WeakReference(this, true));
            }
        }

        /// <summary>
        /// Points the entry for the listener's module name at this listener, adding the entry if it
        /// is missing.
        /// </summary>
        internal static void ReplaceInstance(CtxTraceListener galretiaListener)
        {
            lock (s_instances)
                s_instances[galretiaListener.m_moduleName] = new WeakReference(galretiaListener, true);
        }

        /// <summary>
        /// True only when the name has an entry and its target is still alive; otherwise the out
        /// value is null.
        /// </summary>
        internal static bool LookupInstance(string moduleName, out CtxTraceListener galretiaListener)
        {
            lock (s_instances)
            {
                WeakReference instance;
                if (s_instances.TryGetValue(moduleName, out instance) && instance.IsAlive)
                {
                    galretiaListener = (CtxTraceListener)instance.Target;
                    return true;
                }

                galretiaListener = null;
                return false;
            }
        }
        #endregion
    }
}
