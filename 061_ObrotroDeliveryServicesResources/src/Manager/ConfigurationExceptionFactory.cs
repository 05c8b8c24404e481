namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Manager
{
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// A common factory for creating configuration exceptions types
    /// </summary>
    public static class ConfigurationExceptionFactory
    {
        /// <summary>
        /// These identifiers are used as the exception message, so callers see the identifier
        /// rather than readable text.
        /// </summary>
        private const string ElementInvalidId = "InvalidConfigurationElement";
        private const string ElementMissingId = "SectionMissing";
        /// <summary>
        /// Keys for the exception's Data dictionary. Anything that reads the details relies on
        /// these exact strings.
        /// </summary>
        private const string ElementPathKey = "Path";
        private const string ConfigFileKey = "ConfigFile";
        private const string LineNumberKey = "LineNumber";

        /// <summary>
        /// Creates a configuration exception for invalid elements
        /// </summary>
        /// <param name="element"> The configuration element </param>
        /// <returns> Returns the instance of the configuration exception </returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Null validation performed in called method"), SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Null validation performed in called method")]
        public static ConfigurationException ExceptionForInvalidElement(ConfigurationElement element)
        {
            // A null path means no Path entry is added.
            return ExceptionForInvalidElement(element, null);
        }

        /// <summary>
        /// Creates a configuration exception for invalid elements
        /// </summary>
        /// <param name="element"> The configuration element </param>
        /// <param name="path"> The path to the element </param>
        /// <returns> Returns the instance of the configuration exception </returns>
        public static ConfigurationException ExceptionForInvalidElement(ConfigurationElement element, string path)
        {
            ConfigurationErrorsException configurationException = new ConfigurationErrorsException(ElementInvalidId);

            // Both null and empty paths are left out of Data.
            if (string.IsNullOrEmpty(path) == false)
            {
                configurationException.Data[ElementPathKey] = path;
            }

            // A null element, or one without element information, yields an exception that has
            // only the identifier and possibly the path.
            if (element != null && element.ElementInformation != null)
            {
                ElementInformation information = element.ElementInformation;
                // Source and LineNumber are stored as the framework reports them. For an element
                // not loaded from a file they may be null or zero.
                configurationException.Data[ConfigFileKey] = information.Source;
                configurationException.Data[LineNumberKey] = information.LineNumber;
            }

            return configurationException;
        }

        /// <summary>
        /// Creates a configuration exception for missing elements
        /// </summary>
        /// <param name="path">Path to the missing configuration element.</param>
        /// <returns> Returns the instance of the configuration exception </returns>
        public static ConfigurationException ExceptionForMissingElement(string path)
        {
            // The path is stored as given, including null or empty, unlike the invalid-element
            // case.
            return new ConfigurationErrorsException(ElementMissingId)
                       {
                           Data = { { ElementPathKey, path } }
                       };
        }
    }
}
