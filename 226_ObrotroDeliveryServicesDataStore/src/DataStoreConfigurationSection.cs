namespace Obrotro.DeliveryServices.DataStore.Configuration
{
    using System;
    using System.Configuration;
    using Obrotro.DeliveryServices.Wcf.Configuration;

    /// <summary>
    /// The configuration section class for the DataStoreClient-related settings.
    /// </summary>
    public class DataStoreConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// These names are the attribute and element names in the config file and are matched
        /// case-sensitively, so renaming one breaks existing configuration files.
        /// </summary>
        private const string EntryLifetimePropertyName = "entryLifetime";
        private const string EntryMaxSizePropertyName = "entryMaxSize";
        private const string ClientDetectionEntryLifetimePropertyName = "clientDetectionEntryLifetime";
        private const string ClientDetectionEntryMaxSizePropertyName = "clientDetectionEntryMaxSize";
        private const string PurgePeriodPropertyName = "purgePeriod";
        private const string UpdatePeriodPropertyName = "updatePeriod";
        private const string RemoteServiceClientEndpointPropertyName = "remoteServiceClientEndpoint";

        /// <summary>
        /// Gets or sets the lifetime of an entry in the local object store.
        /// </summary>
        [ConfigurationProperty(EntryLifetimePropertyName, IsRequired = false, IsKey = false, DefaultValue = "00:10:00")]
        public TimeSpan EntryLifetime
        {
            // The "00:10:00" default is a string that the configuration system converts to a
            // TimeSpan before this cast, so a default that is not in TimeSpan format fails when
            // the section loads, not here.
            get { return (TimeSpan)this[EntryLifetimePropertyName]; }
            set { this[EntryLifetimePropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the allotted amount of memory for an entry in bytes.
        /// </summary>
        [ConfigurationProperty(EntryMaxSizePropertyName, IsRequired = false, IsKey = false, DefaultValue = "10240")]
        public int EntryMaxSize
        {
            // The default is held as the string "10240" and converted to int, so a value outside
            // the int range fails at load. No lower bound is enforced, so zero or negative sizes
            // are accepted.
            get { return (int)this[EntryMaxSizePropertyName]; }
            set { this[EntryMaxSizePropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the lifetime of an entry in the client detection list.
        /// </summary>
        [ConfigurationProperty(ClientDetectionEntryLifetimePropertyName, IsRequired = false, IsKey = false, DefaultValue = "00:05:00")]
        public TimeSpan ClientDetectionEntryLifetime
        {
            get { return (TimeSpan)this[ClientDetectionEntryLifetimePropertyName]; }
            set { this[ClientDetectionEntryLifetimePropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the allotted amount of memory for an entry in the client detection list.
        /// </summary>
        [ConfigurationProperty(ClientDetectionEntryMaxSizePropertyName, IsRequired = false, IsKey = false, DefaultValue = "256")]
        public int ClientDetectionEntryMaxSize
        {
            get { return (int)this[ClientDetectionEntryMaxSizePropertyName]; }
            set { this[ClientDetectionEntryMaxSizePropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the purge period.
        /// </summary>
        [ConfigurationProperty(PurgePeriodPropertyName, IsRequired = false, IsKey = false, DefaultValue = "00:10:00")]
        public TimeSpan PurgePeriod
        {
            // No validator links this period to EntryLifetime. With the defaults, both the purge
            // period and the entry lifetime are ten minutes.
            get { return (TimeSpan)this[PurgePeriodPropertyName]; }
            set { this[PurgePeriodPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the update period.
        /// </summary>
        [ConfigurationProperty(UpdatePeriodPropertyName, IsRequired = false, IsKey = false, DefaultValue = "00:01:00")]
        public TimeSpan UpdatePeriod
        {
            // The default of one minute is shorter than both entry lifetimes of five and ten
            // minutes.
            get { return (TimeSpan)this[UpdatePeriodPropertyName]; }
            set { this[UpdatePeriodPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the Data Store client endpoint element held by this configuration section.
        /// </summary>
        /// <value>The Data Store client endpoint element.</value>
        [ConfigurationProperty(RemoteServiceClientEndpointPropertyName, IsRequired = true)]
        public virtual ClientEndpointElement RemoteServiceClientEndpoint
        {
            // IsRequired is true, so loading a section that lacks this element throws a
            // ConfigurationErrorsException instead of returning an empty element.
            get { return (ClientEndpointElement)this[RemoteServiceClientEndpointPropertyName]; }
            set { this[RemoteServiceClientEndpointPropertyName] = value; }
        }
    }
}
