/*
 * Turns the replication configuration section at a chosen path into a plain settings object. The
 * path is fixed at construction, and each CreateServiceSettings call reads the section again.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Configuration.Factories
{
    using System;

    using Obrotro.DeliveryServices.ConfigurationReplication.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Configuration.Helpers;

    public class ConfigurationReplicationSettingsConfigurationParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/replicationService";
        private readonly string sectionPath;

        public ConfigurationReplicationSettingsConfigurationParser(string sectionPath)
        {
            // A null or empty path falls back to the default path, so new Parser(null) and new
            // Parser("") read the same section as the parameterless constructor.
            if (String.IsNullOrEmpty(sectionPath))
            {
                sectionPath = ConfigurationReplicationSettingsConfigurationParser.DefaultSectionPath;
            }

            this.sectionPath = sectionPath;
        }

        public ConfigurationReplicationSettingsConfigurationParser()
            : this("obrotro.deliveryservices/replicationService")
        {
        }

        public ConfigurationReplicationSettingsBase CreateServiceSettings()
        {
            var section = ConfigurationUtil.GetSection(this.sectionPath) as ConfigurationReplicationConfigSection;
            // A missing section, or one of another type, gives settings whose Endpoint is null
            // rather than an exception.
            if (section == null)
            {
                return new ConfigurationReplicationSettingsBase();
            }

            return new ConfigurationReplicationSettingsBase { Endpoint = section.Endpoint };
        }
    }
}
