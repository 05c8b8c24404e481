using System;
using System.IO;
using Obrotro.DeliveryServices.Framework.Install;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.CircularTracing
{
    /// <summary>
    /// Sets the initializeData attribute of the shared obrotroTraceListener, which holds the trace
    /// file name.
    /// </summary>
    public class SetCircularTracingFilenameStep : SetConfigurationAttributeStep
    {
        /// <summary>
        /// Constructs a new step that sets the circular tracing file name with the given parameters.
        /// </summary>
        /// <param name="configFilePath">The absolute path to the config file that holds the configuration.</param>
        /// <param name="filePath">The name of the file that the logs should be broadcast to.</param>
        public SetCircularTracingFilenameStep(string configFilePath, string filePath)
            : base(configFilePath, DefaultXPath, DefaultAttributeName, filePath)
        {
        }

        /// <summary>
        /// Retrieves the absolute path of the circular trace logs.
        /// </summary>
        /// <param name="traceFilename">The name of the file.  This will be suffixed with the .svclog extension.</param>
        /// <returns>The full path of the circular trace file.</returns>
        public static string GetCircularTraceFilePath(string traceFilename)
        {
            // An empty name is rejected too, even though the exception type names only null.
            if (String.IsNullOrEmpty(traceFilename))
                throw new ArgumentNullException("traceFilename");

            // For a trace folder C:\Trace and the name "svc", the result is C:\Trace\svc.svclog;
            // GetFullPath also normalizes any relative parts.
            string circularTracePath = Path.GetFullPath(Path.Combine(DSRegistry.GetRegistry().Path.TracePath, String.Format("{0}.svclog", traceFilename)));
            Trace.WriteLine(String.Format("Circular trace path: {0}", circularTracePath));

            return circularTracePath;
        }
        
        private const string DefaultXPath = "/configuration/system.diagnostics/sharedListeners/add[@name='obrotroTraceListener']";
        private const string DefaultAttributeName = "initializeData";
    }
}
