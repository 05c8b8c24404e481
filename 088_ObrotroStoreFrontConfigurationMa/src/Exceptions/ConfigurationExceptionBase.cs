namespace Obrotro.StoreFront.ConfigurationManager.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// This class defines a set of exceptions specific to the Configuration subsystem.
    /// Other configuration entry exceptions derive from ConfigurationExceptionBase.
    /// </summary>
    [Serializable]
    public class ConfigurationExceptionBase : Exception
    {
        /// <summary>
        /// The key name for the configuration section.
        /// </summary>
        private const string ConfigurationSectionKey = "SectionName";
        /// <summary>
        /// The key name for the configuration file.
        /// </summary>
        private const string ConfigurationFileKey = "ConfigurationFile";
        /// <summary>
        /// The key name for the item being processed when the exception occurred.
        /// </summary>
        private const string ConfigurationItemKey = "ItemName";
        /// <summary>
        /// The key name for the identifier used to process the item.
        /// </summary>
        private const string ConfigurationIdKey = "Identifier";

        /// <summary>
        /// Gets or sets the name of the configuration section.
        /// </summary>
        /// <value>The name of the configuration section containing the problem.</value>
        public string ConfigurationSection 
        { 
            get
            {
                // The values live in Exception.Data rather than in fields, so serialization of the
                // base Exception carries them and the serialization constructor needs no extra
                // code. A key that was never set reads as null.
                if (!Data.Contains(ConfigurationSectionKey))
                {
                    return null;
                }
                // The cast yields null instead of throwing when something other than a string was
                // stored under this key by writing to Data directly.
                return Data[ConfigurationSectionKey] as string;
            }
            set
            {
                // Assigning null keeps the key present with a null value, and the getter still
                // returns null. The "SectionName" key matches the one
                // ConfigurationSectionNotFoundException uses, so code reading Data finds the
                // section name the same way for both.
                Data[ConfigurationSectionKey] = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the configuration file.
        /// </summary>
        /// <value>The name of the configuration file containing the problem.</value>
        public string ConfigurationFile 
        { 
            get
            {
                if (!Data.Contains(ConfigurationFileKey))
                {
                    return null;
                }
                return Data[ConfigurationFileKey] as string;
            }
            set
            {
                Data[ConfigurationFileKey] = value;
            }
        }


        /// <summary>
        /// Gets or sets the name of the item.
        /// </summary>
        /// <value>The name of the item being processed when the exception occurred.</value>
        public string ConfigurationItem 
        { 
            get
            {
                if (!Data.Contains(ConfigurationItemKey))
                {
                    return null;
                }
                return Data[ConfigurationItemKey] as string;
            }
            set
            {
                Data[ConfigurationItemKey] = value;
            }
        }

        /// <summary>
        /// Gets or sets the configuration identifier.
        /// </summary>
        /// <value>The name of the identifier used to process the item.</value>
        public string ConfigurationIdentifier
        { 
            get
            {
                if (!Data.Contains(ConfigurationIdKey))
                {
                    return null;
                }
                return Data[ConfigurationIdKey] as string;
            }
            set
            {
                // The value is stored under "Identifier", not under the property name, so code
                // reading Data directly must use that key.
                Data[ConfigurationIdKey] = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the ConfigurationExceptionBase class.
        /// </summary>
        public ConfigurationExceptionBase()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ConfigurationExceptionBase class as aspecified info to serialize object data of the exception
        /// about a specified streaming context.
        /// </summary>
        /// <param name="info">The data to serialize or deserialize an object.</param>
        /// <param name="context">The source and destination of a given serialized stream.</param>
        public ConfigurationExceptionBase(SerializationInfo info, StreamingContext context) : base(info, context)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the ConfigurationExceptionBase class as a specified message that describes the exception
        /// with specified file, section and item name values.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="configurationSection">The name of the configuration section.</param>
        /// <param name="configurationFile">The name of the configuration file containing the problem.</param>
        /// <param name="configurationItem">The name of the item being processed when the exception occurred.</param>
        /// <param name="identifier">The name of the identifier used to process the item.</param>
        public ConfigurationExceptionBase(
            string message,
            string configurationSection, 
            string configurationFile, 
            string configurationItem,
            string identifier) : base(message)
        { 
            // Each argument goes to its own Data key, so the order of these assignments has no
            // effect. Null arguments are stored as null entries, and all four keys exist
            // afterwards.
            this.ConfigurationFile = configurationFile;
            this.ConfigurationSection = configurationSection;
            this.ConfigurationItem = configurationItem;
            this.ConfigurationIdentifier = identifier;
        }
    }
}
