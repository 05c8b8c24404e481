namespace Obrotro.StoreFront.ConfigurationManager.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// This exception is thrown if a required configuration entry cannot be found.
    /// </summary>
    [Serializable]
    public class ConfigurationEntryNotFoundException : ConfigurationExceptionBase
    {
        /// <summary>
        /// Initializes a new instance of the ConfigurationEntryNotFoundException class.
        /// </summary>
        public ConfigurationEntryNotFoundException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ConfigurationEntryNotFoundException class as
        /// aspecified info to serialize object data of the exception about a specified streaming
        /// context.
        /// </summary>
        /// <param name="info">The data to serialize or deserialize an object.</param>
        /// <param name="context">The source and destination of a given serialized stream.</param>
        public ConfigurationEntryNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Initializes a new instance of the ConfigurationEntryNotFoundException class as a
        /// specified message that describes the exception with specified file, section and item
        /// name values.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="configurationSection">The name of the configuration section.</param>
        /// <param name="configurationFile">The name of the configuration file containing the
        /// problem.</param>
        /// <param name="configurationItem">The name of the item being processed when the exception
        /// occurred.</param>
        /// <param name="identifier">The name of the identifier used to process the item.</param>
        public ConfigurationEntryNotFoundException(
            string message,
            string configurationSection,
            string configurationFile,
            string configurationItem,
            string identifier) : base(message, configurationSection, configurationFile, configurationItem, identifier) { }
    }
}
