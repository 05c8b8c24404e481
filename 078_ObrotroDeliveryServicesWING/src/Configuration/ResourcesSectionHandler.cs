using System.Configuration;
using System.Text;
using System.Xml;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Configuration.WING.Resources
{
    /// <summary>
    /// The WING resources section: groups of WING resources settings, each with its provider chains and
    /// enumeration filters.
    /// </summary>
    public class ResourcesSectionHandler : ConfigurationSection
    {
        [ConfigurationProperty("", IsDefaultCollection = true)]
        [ConfigurationCollection(typeof(ResourcesSettingsGroupElement), AddItemName = "settingsGroup")]
        public ResourcesSettingsGroupCollection SettingsGroups
        {
            get { return (ResourcesSettingsGroupCollection)this[""]; }
        }
    }

    /// <summary>
    /// Named groups of WING resources settings.
    /// </summary>
    public class ResourcesSettingsGroupCollection : ConfigurationElementCollection<string, ResourcesSettingsGroupElement>
    {
        public new ResourcesSettingsGroupElement this[string name]
        {
            get { return (ResourcesSettingsGroupElement)BaseGet(name); }
        }
    }

    /// <summary>
    /// A group of WING resources settings with the provider chains the engine is built from and its filters.
    /// </summary>
    public class ResourcesSettingsGroupElement : WingSettingsGroupElement
    {
        [ConfigurationProperty("providerChains")]
        public ProviderChainsElement ProviderChains
        {
            get { return (ProviderChainsElement)this["providerChains"]; }
        }

        [ConfigurationProperty("enumeration")]
        public EnumerationElement Enumeration
        {
            get { return (EnumerationElement)this["enumeration"]; }
        }
    }

    /// <summary>
    /// The provider chain description (the WING provider chain XML), kept as written.
    /// </summary>
    public class ProviderChainsElement : ConfigurationElement
    {
        private string content = string.Empty;

        protected override void DeserializeElement(XmlReader reader, bool serializeCollectionKey)
        {
            content = reader.ReadOuterXml();
        }

        public void ToWingXML(StringBuilder builder)
        {
            builder.Append(content);
        }
    }

    /// <summary>
    /// The resource type and keyword filters of enumeration.
    /// </summary>
    public class EnumerationElement : ConfigurationElement
    {
        [ConfigurationProperty("filterByTypes")]
        public FilterElement FilterByTypes
        {
            get { return (FilterElement)this["filterByTypes"]; }
        }

        [ConfigurationProperty("filterByKeywords")]
        public FilterElement FilterByKeywords
        {
            get { return (FilterElement)this["filterByKeywords"]; }
        }
    }

    /// <summary>
    /// One filter: what is included and what is excluded.
    /// </summary>
    public class FilterElement : ConfigurationElement
    {
        [ConfigurationProperty("include", DefaultValue = "")]
        public string Include
        {
            get { return (string)this["include"]; }
        }

        [ConfigurationProperty("exclude", DefaultValue = "")]
        public string Exclude
        {
            get { return (string)this["exclude"]; }
        }
    }
}
