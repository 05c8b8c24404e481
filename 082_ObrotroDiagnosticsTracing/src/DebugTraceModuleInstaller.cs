using System;
using System.Configuration.Install;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro.Diagnostics.Tracing
{
    /// <summary>
    /// This module installer provides a facility to customize trace module name and GUID
    /// for quickly distinguishing in EventLog and ETW trace providers.
    /// </summary>
    /// <threadsafety static="false" instance="false"/>
    public class DebugTraceModuleInstaller : Installer
    {
        /// <summary>
        /// <b>For internal use only.</b>
        /// Specifies inner debug trace module.
        /// </summary>
        private DebugTraceModule m_traceModule;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DebugTraceModuleInstaller(string moduleName)
        {
            // Names the module explicitly and needs no TraceModuleAttribute.
            m_traceModule = new DebugTraceModule(moduleName);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DebugTraceModuleInstaller(string moduleName, string moduleGuid)
        {
            m_traceModule = new DebugTraceModule(moduleName, moduleGuid);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DebugTraceModuleInstaller()
        {
            // The attribute is read from the runtime type without inheriting it, so each derived
            // installer must carry its own TraceModuleAttribute.
            var type = GetType();
            var traceModuleAttributes = type.GetCustomAttributes(typeof(TraceModuleAttribute), false);
            if (traceModuleAttributes == null || traceModuleAttributes.Length == 0)
            {
                // The base type itself may be created without the attribute; it is then left with
                // no trace module.
                if (type == typeof(DebugTraceModuleInstaller))
                    return;
                // When running in the development environment, a missing attribute is allowed
                // instead of throwing.
                if( DebuggerSupport.IsDevEnv)
                {
                    return;
                }
                string message = string.Format(null, "Trace module installer type: {0} should be marked with [TraceModuleAttribute(...)]", type.FullName);
                throw new InvalidOperationException(message);
            }
            m_traceModule = new DebugTraceModule(type);
        }

        /// <summary>
        /// Install a service or device driver in the system.
        /// </summary>
        public virtual void Install()
        {
        }

        /// <summary>
        /// Remove a service or device driver from the system.
        /// </summary>
        public virtual void Uninstall()
        {
        }

        /// <summary>
        /// <b>Internal use only.</b><br />
        /// Installs the installer's state to the specified dictionary.
        /// </summary>
        /// <param name="stateSaver">A System.Collections.IDictionary used to save information needed to perform a commit, rollback, or uninstall operation.</param>
        public override void Install(IDictionary stateSaver)
        {
        }

        /// <summary>
        /// <b>Internal use only.</b><br />
        /// Removes an installation by using information contained in a saved state dictionary.
        /// </summary>
        /// <param name="savedState">A System.Collections.IDictionary that contains the state of the computer before the installation was attempted.</param>
        public override void Uninstall(IDictionary savedState)
        {
        }
        
        /// <summary>
        /// Creates logger.
        /// </summary>
        private IInstallerLogger CreateLogger()
        {
            // Falls back to console output when no install context has been set.
            if( Context == null)
            {
                return new ConsoleLogger();
            }
            return new ContextLogger(Context);
        }
    }
}
