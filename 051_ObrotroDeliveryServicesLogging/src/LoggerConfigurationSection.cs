namespace Obrotro.DeliveryServices.Logging
{
    using System;
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration;

    /// <summary>
    /// Represents the section of configuration that indicates what logging functionality
    /// should be enabled.
    /// </summary>
    public class LoggerConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// The duplicate interval attribute name
        /// </summary>
        private const string DuplicateIntervalAttributeName = "duplicateInterval";

        /// <summary>
        /// The duplicate limit attribute name
        /// </summary>
        private const string DuplicateLimitAttributeName = "duplicateLimit";

        /// <summary>
        /// The consumers config element name
        /// </summary>
        private const string ConsumersElementName = "logConsumers";

        /// <summary>
        /// Gets or sets the duplicate interval.
        /// </summary>
        /// <value>The duplicate interval.</value>
        [ConfigurationProperty(DuplicateIntervalAttributeName, DefaultValue = "00:01:00", IsRequired = false)]
        [PositiveTimeSpanValidator]
        public TimeSpan DuplicateInterval
        {
            // The "00:01:00" default gives a one minute window; the validator rejects zero and
            // negative spans.
            get { return (TimeSpan)this[DuplicateIntervalAttributeName]; }
            set { this[DuplicateIntervalAttributeName] = value; }
        }

        /// <summary>
        /// Gets or sets the duplicate limit.
        /// </summary>
        /// <value>The duplicate limit.</value>
        [ConfigurationProperty(DuplicateLimitAttributeName, DefaultValue = "10", IsRequired = false)]
        [IntegerValidator(MinValue = 2)]
        public int DuplicateLimit
        {
            // With the default of 10, the first ten identical messages in a window are written and
            // later ones are held back. The minimum of 2 means at least two copies are written
            // before any suppression.
            get { return (int)this[DuplicateLimitAttributeName]; }
            set { this[DuplicateLimitAttributeName] = value; }
        }

        /// <summary>
        /// Gets the logger configuration from the configuration file.
        /// </summary>
        /// <value>The configuration.</value>
        [ConfigurationProperty(ConsumersElementName, IsDefaultCollection = true, IsRequired = true)]
        public ObjectCollection LogConsumers
        {
            // The logConsumers element is required, so the loader rejects a section that lacks it.
            get { return this[ConsumersElementName] as ObjectCollection; }
        }

        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether the <see cref="T:System.Configuration.ConfigurationElement"/> object is read-only.
        /// </summary>
        /// <returns>
        /// true if the <see cref="T:System.Configuration.ConfigurationElement"/> object is read-only; otherwise, false.
        /// </returns>
        public override bool IsReadOnly()
        {
            // Returning false lets the properties be set in code even after the section has been
            // loaded.
            return false;
        }
    }
}
