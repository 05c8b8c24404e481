using Obrotro.DeliveryServices.Diagnostics;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace Obrotro.DeliveryServices.PowerShell.Command.Runner.Helpers
{
    /// <summary>
    /// Proxy helper class that exposes the private SDK QA tracer class to the core product code.
    /// These properties should be treated as static
    /// and synchronization methods for threading protection are not provided.
    /// <para />
    /// The obrotro prefix is added to qa tracer name for
    /// a debugging convenience, so that qa logging records appear in
    /// the CDF trace logs and trace tools.
    /// </summary>
    public static class CmdRunnerTraceHelper
    {
        [Localizable(false)]
        public static readonly string TracerName;

        /// <summary>
        /// local storage for tracer.
        /// </summary>
        private static readonly Tracer LoggingTracer;

        /// <summary>
        /// static constructor to initialize tracer.
        /// </summary>
        static CmdRunnerTraceHelper()
        {
            // Runs once per AppDomain, so TracerName and LoggingTracer are fixed before any caller
            // reads Tracer.
            TracerName = TracerManager.OBROTRO_PREFIX + "CommandRunner";

            //Create the tracer instance for Common env
            LoggingTracer = TracerManager.GetTracer(TracerName);

            // Environments without configuration files or the switch are defaulted to high verbosity 
            // until after the configuration file has been read.
            // APP_CONFIG_FILE holds the same path as SetupInformation.ConfigurationFile, a property
            // that .NET Core (pwsh) lacks; there it is unset unless a host sets it.
            if (!File.Exists(AppDomain.CurrentDomain.GetData("APP_CONFIG_FILE") as string))
            {
                // Without a configuration file nothing can set the switch, so tracing stays at
                // Verbose for the lifetime of the AppDomain.
                LoggingTracer.Switch = new SourceSwitch(TracerName, "Verbose");
            }
        }

        /// <summary>
        /// Tracer is attempting to follow CDF naming convention for naming tracers
        /// all lower case, no number, name of project, no file extension.
        /// </summary>
        public static Tracer Tracer
        {
            // Every caller shares this single instance; any change to its Switch affects all
            // tracing through this helper.
            get { return LoggingTracer; }
        }
    }
}
