using System.Configuration.Install;
using System;
using System.Collections;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// Trace module installer
    /// </summary>
    /// <remarks>
    /// All derived classes must be decorated with <see cref="TraceModuleAttribute" />
    /// </remarks>
    ///
    public class TraceModuleInstaller : Installer
    {
        /// <summary>
        /// Stays null when the parameterless constructor returns early, and Install and Uninstall
        /// then fail on it.
        /// </summary>
        private TraceModule m_traceModule;

        /// <summary>
        /// Create an instance of the trace module installer class
        /// </summary>
        /// <param name="moduleName">  The module name </param>
        ///
        public TraceModuleInstaller(string moduleName)
        {
            m_traceModule = new TraceModule(moduleName);
        }

        /// <summary>
        /// Create an instance of the trace module installer class
        /// </summary>
        /// <param name="moduleName">  The module name </param>
        /// <param name="moduleGuid">  The module guid </param>
        ///
        public TraceModuleInstaller(string moduleName, string moduleGuid)
        {
            m_traceModule = new TraceModule(moduleName, moduleGuid);
        }

        /// <summary>
        /// Create an instance of the trace module installer class
        /// </summary>
        /// <remarks>
        /// The derived class must be decorated with <see cref="TraceModuleAttribute" />
        /// </remarks>
        ///
        public TraceModuleInstaller()
        {
            // GetType gives the most derived type, so the attribute is looked for on the subclass
            // itself and not inherited from a base.
            var type = this.GetType();
            var attributes = type.GetCustomAttributes(typeof(TraceModuleAttribute), false);
            if (attributes == null || attributes.Length == 0)
            {
                // The base type itself and development environments are allowed through without
                // the attribute; every other undecorated subclass throws.
                if (type == typeof(TraceModuleInstaller) || DebuggerSupport.IsDevEnv)
                {
                    return;
                }
                else
                {
                    var message = string.Format(null, "Trace module installer type: {0} should be marked with [TraceModuleAttribute(...)]", type.FullName);
                    throw new InvalidOperationException(message);
                }
            }
            // The module name and guid come from the type's TraceModuleAttribute.
            m_traceModule = new TraceModule(type);
        }

        /// <summary>
        /// Install the module
        /// </summary>
        ///
        public virtual void Install()
        {
            // The cast yields null when the provider is not a CtxTraceListener, and the next line
            // then throws.
            var traceListener = m_traceModule.TraceProvider as CtxTraceListener;
            traceListener.Install(CreateLogger());
        }

        /// <summary>
        /// Uninstall the module
        /// </summary>
        ///
        public virtual void Uninstall()
        {
            var traceListener = m_traceModule.TraceProvider as CtxTraceListener;
            traceListener.Uninstall(CreateLogger());
        }

        /// <summary>
        /// Install the module
        /// </summary>
        /// <param name="stateSaver"> The module state </param>
        ///
        public override void Install(IDictionary stateSaver)
        {
            // The base installer runs first, then this module is registered.
            base.Install(stateSaver);
            Install();
        }

        /// <summary>
        /// Uninstall the module
        /// </summary>
        /// <param name="savedState"> The module state </param>
        ///
        public override void Uninstall(IDictionary savedState)
        {
            // The base installer uninstalls first, then this module's registration is removed.
            base.Uninstall(savedState);
            Uninstall();
        }

        private IInstallerLogger CreateLogger()
        {
            // Context is null when the installer is run outside an install session, so output goes
            // to the console in that case.
            if (this.Context == null)
            {
                return new ConsoleLogger();
            }
            else
            {
                return new ContextLogger(this.Context);
            }
        }
    }
}
