namespace Obrotro.DeliveryServices.Logging
{
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    /// <summary>
    /// Class used to hold the configuration of the
    /// Windows event logger
    /// </summary>
    public class WindowsEventLoggerConfigSection : ConfigurationSection
    {
        /// <summary>
        /// The source name element
        /// </summary>
        public const string SourceNameElement = "sourceName";

        /// <summary>
        /// Gets or sets the name of the source.
        /// </summary>
        /// <value>The name of the source.</value>
        [PathNameProperty]
        [ConfigurationProperty(SourceNameElement, IsRequired = true, IsKey = true, DefaultValue = "_")]
        public string SourceName
        {
            // The "_" default keeps the value from being null when the attribute is missing; an
            // empty value is rejected by the logger constructor.
            get { return this[SourceNameElement] as string; }
            set { this[SourceNameElement] = value; }
        }
    }
}
