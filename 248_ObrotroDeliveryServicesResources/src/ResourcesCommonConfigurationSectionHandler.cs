using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    /// <summary>
    /// The resourcesCommon section: the named resources configurations, each joining a WING configuration
    /// to the user farm mappings that choose its farms.
    /// </summary>
    public class ResourcesCommonConfigurationSectionHandler : ConfigurationSection
    {
        [ConfigurationProperty("resourcesWingConfigurations")]
        [ConfigurationCollection(typeof(ResourcesWingElement), AddItemName = "resourcesWingConfiguration")]
        public ResourcesWingElementCollection ResourcesWingConfigurations
        {
            get { return (ResourcesWingElementCollection)this["resourcesWingConfigurations"]; }
        }
    }

    public class ResourcesWingElementCollection : ConfigurationElementCollection<string, ResourcesWingElement>
    {
    }

    /// <summary>
    /// One resources configuration: its name, the WING configuration it uses and its user farm mappings.
    /// </summary>
    public class ResourcesWingElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("wingConfigurationName")]
        public string WingConfigurationName
        {
            get { return (string)this["wingConfigurationName"]; }
            set { this["wingConfigurationName"] = value; }
        }

        [ConfigurationProperty("userFarmMappings")]
        [ConfigurationCollection(typeof(UserSiteMappingElement), AddItemName = "userFarmMapping")]
        public UserSiteMappingElementCollection UserSiteMappingsElement
        {
            get { return (UserSiteMappingElementCollection)this["userFarmMappings"]; }
        }
    }

    public class UserSiteMappingElementCollection : ConfigurationElementCollection<string, UserSiteMappingElement>
    {
    }
}
