using System.Globalization;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.CircularTracing
{
    /// <summary>
    /// Modifies the circular trace file's maximum file size.
    /// </summary>
    public class SetCircularTracingFileSizeStep : SetConfigurationAttributeStep
    {
        /// <summary>
        /// Constructs a new step that sets the circular tracing file size with the given parameters.
        /// </summary>
        /// <param name="configFilePath">The absolute path to the config file that holds the configuration.</param>
        /// <param name="fileSize">The maximum size the circular tracing file can reach in KB.</param>
        public SetCircularTracingFileSizeStep(string configFilePath, long fileSize)
            : base(configFilePath, DefaultXPath, DefaultAttributeName, fileSize.ToString(CultureInfo.InvariantCulture))
        {
        }

        /// <summary>
        /// Targets the same listener element as SetCircularTracingFilenameStep.
        /// </summary>
        private const string DefaultXPath = "/configuration/system.diagnostics/sharedListeners/add[@name='obrotroTraceListener']";
        /// <summary>
        /// The value is written with the invariant culture, so a size like 10240 never gets locale
        /// group separators.
        /// </summary>
        private const string DefaultAttributeName = "maxFileSizeKB";
    }
}
