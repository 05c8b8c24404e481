/*
 * Binds the replication service's configuration section, which requires an "endpoint" element, and
 * exposes that element's endpoint through the shared settings interface. The section is found by a
 * fixed path, either through the helper or from a given Configuration object.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Configuration
{
    using System.Configuration;

    using Obrotro.DeliveryServices.ConfigurationReplication.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Wcf.Configuration;

    public class ConfigurationReplicationConfigSection : ConfigurationSection, IConfigurationReplicationSettings
    {
        private const string DefaultSectionName = "obrotro.deliveryservices/replicationService";
        private const string EndpointPropertyName = "endpoint";

        [ConfigurationProperty(EndpointPropertyName, IsRequired = true)]
        public virtual EndpointElement EndpointSettings { get { return (EndpointElement)this[EndpointPropertyName]; } set { this[EndpointPropertyName] = value; } }

        /// <summary>
        /// Returning false lets the section's properties be set in code after loading; a read-only
        /// configuration element throws when set.
        /// </summary>
        public override bool IsReadOnly()
        {
            return false;
        }

        /// <summary>
        /// The "as" cast makes this return null when the section is absent or of another type, not
        /// throw.
        /// </summary>
        public static ConfigurationReplicationConfigSection GetSection()
        {
            return ConfigurationUtil.GetSection(DefaultSectionName) as ConfigurationReplicationConfigSection;
        }

        /// <summary>
        /// Reads the same path from the given Configuration object instead of through the helper.
        /// </summary>
        public static ConfigurationReplicationConfigSection GetSection(System.Configuration.Configuration configuration)
        {
            return configuration.GetSection(DefaultSectionName) as ConfigurationReplicationConfigSection;
        }

        public Wcf.Configuration.Interfaces.IEndpoint Endpoint  { get { return EndpointSettings.Endpoint; } }
    }
}
