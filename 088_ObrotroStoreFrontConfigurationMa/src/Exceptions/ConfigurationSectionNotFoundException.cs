namespace Obrotro.StoreFront.ConfigurationManager.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// This exception is thrown if the specified configuration section required by the process
    /// cannot be found.
    /// </summary>
    [Serializable]
    public class ConfigurationSectionNotFoundException : Exception
    {
        /// <summary>
        /// The key name of the section name of the exception data
        /// </summary>
        private const string SectionNameKey = "SectionName";
        /// <summary>
        /// The key name of the section type of the exception data
        /// </summary>
        private const string SectionTypeKey = "SectionType";

        /// <summary>
        /// Gets or sets the name of the configuration section.
        /// </summary>
        public string SectionName
        {
            // This type derives from Exception, not ConfigurationExceptionBase, so handlers for
            // that base do not catch it. Its section name still uses the same "SectionName" Data
            // key.
            get { return Data[SectionNameKey] as string; }
            // The value goes into Exception.Data, so the serialization constructor restores it
            // through the base class without extra code.
            set { Data[SectionNameKey] = value; }
        }

        /// <summary>
        /// Gets or sets the type of the section that was not found.
        /// </summary>
        public string SectionType
        {
            // As with SectionName, a non-string value stored under this key reads as null because
            // of the cast.
            get { return Data[SectionTypeKey] as string; }
            // None of the constructors set SectionName or SectionType, so callers assign them
            // after construction.
            set { Data[SectionTypeKey] = value; }
        }

        /// <summary>
        /// Initializes a new instance of the ConfigurationSectionNotFoundException class as
        /// aspecified info to serialize object data of the exception about a specified streaming
        /// context.
        /// </summary>
        /// <param name="info">The data to serialize or deserialize an object.</param>
        /// <param name="context">The source and destination of a given serialized stream.</param>
        protected ConfigurationSectionNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Initializes a new instance of the ConfigurationSectionNotFoundException class.
        /// </summary>
        public  ConfigurationSectionNotFoundException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ConfigurationSectionNotFoundException class as a specified message that
        /// describes the exception.
        /// </summary>
        /// <param name="message">The message that explains why the exception occurred.</param>
        public ConfigurationSectionNotFoundException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ConfigurationSectionNotFoundException class as aspecified message that
        /// describes the exception and a reference to the inner exception that is the cause of
        /// this exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The inner exception.</param>
        public ConfigurationSectionNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
