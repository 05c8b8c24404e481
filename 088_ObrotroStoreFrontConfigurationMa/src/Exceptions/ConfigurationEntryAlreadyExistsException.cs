namespace Obrotro.StoreFront.ConfigurationManager.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// This exception is thrown if a configuration entry that is being added already exists.
    /// </summary>
    [Serializable]
    public class ConfigurationEntryAlreadyExistsException : ConfigurationExceptionBase
    {
        /// <summary>
        /// Initializes a new instance of the ConfigurationEntryAlreadyExistsException class.
        /// </summary>
        public ConfigurationEntryAlreadyExistsException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ConfigurationEntryAlreadyExistsException class as
        /// aspecified info to serialize object data of the exception about a specified streaming
        /// context.
        /// </summary>
        /// <param name="info">The data to serialize or deserialize an object.</param>
        /// <param name="context">The source and destination of a given serialized stream.</param>
        public ConfigurationEntryAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Initializes a new instance of the ConfigurationEntryAlreadyExistsException class as a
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
        public ConfigurationEntryAlreadyExistsException(
            string message,
            string configurationSection,
            string configurationFile,
            string configurationItem,
            string identifier) : base(message, configurationSection, configurationFile, configurationItem, identifier) { }
    }
}
