namespace Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Factories
{
    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    /// <summary>
    /// Parses the configuration and returns the relevant settings instances
    /// </summary>
    public class ConfigurationReplicationClientSettingsConfigurationParser
    {
        /// <summary>
        /// The default path
        /// </summary>
        private const string DefaultSectionPath = "obrotro.deliveryservices/replicationServiceClient";

        /// <summary>
        /// The section path
        /// </summary>
        private readonly string sectionPath;

        /// <summary>
        /// Initializes a new instance of the ConfigurationReplicationClientSettingsConfigurationParser class.
        /// </summary>
        /// <param name="sectionPath">The configuration section path.</param>
        public ConfigurationReplicationClientSettingsConfigurationParser(string sectionPath)
        {
            // Null or empty falls back to the default path, so both constructors end up with a
            // usable section path.
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }

            this.sectionPath = sectionPath;
        }

        /// <summary>
        /// Initializes a new instance of the ConfigurationReplicationClientSettingsConfigurationParser class.
        /// </summary>
        public ConfigurationReplicationClientSettingsConfigurationParser()
            : this(DefaultSectionPath)
        {
        }

        /// <summary>
        /// Creates the configuration replication client settings.
        /// </summary>
        /// <returns>The configuration replication client settings.</returns>
        public ConfigurationReplicationClientSettingsBase CreateConfigurationReplicationClientSettings()
        {
            ConfigurationReplicationClientSettingsConfigurationSection section = ConfigurationUtil.GetSection(this.sectionPath) as ConfigurationReplicationClientSettingsConfigurationSection;
            // A missing section, or one of another type, gives settings with a null Endpoint.
            // Callers get no error at this point.
            if (section == null)
            {
                return new ConfigurationReplicationClientSettingsBase();
            }

            // Every call returns a new instance. Nothing is cached, unlike the section's
            // ConfigurationReplicationClientSettings property.
            return new ConfigurationReplicationClientSettingsBase
            {
                Endpoint = section.ClientEndpoint.ClientEndpoint,
            };
        }
    }
}
