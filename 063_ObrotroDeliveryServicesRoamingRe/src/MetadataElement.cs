/*
 * Groups the plugins, trust settings and simple properties of an annotated service record into one
 * element and converts them to and from a Metadata model. Set hands each model list to the
 * matching child collection's Set, and Get collects each child's model object into a new Metadata.
 * Plugins is required in configuration, while trust settings and properties may be absent.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using System.Configuration;
    using Obrotro.StoreFront.Model.Roaming;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class MetadataElement : ConfigurationElement, IConfigManagement
    {
        private const string PluginsElementName = "plugins";
        private const string TrustSettingsElementsName = "trustSettings";
        private const string PropertiesElementName = "properties";

        [ConfigurationProperty(PluginsElementName, IsDefaultCollection = false, IsRequired = true)]
        public PluginElementCollection Plugins
        {
            get { return this[PluginsElementName] as PluginElementCollection; }

            set { this[PluginsElementName] = value; }
        }

        [ConfigurationProperty(TrustSettingsElementsName, IsDefaultCollection = false, IsRequired = false)]
        public TrustSettingElementCollection TrustSettings
        {
            get { return this[TrustSettingsElementsName] as TrustSettingElementCollection; }

            set { this[TrustSettingsElementsName] = value; }
        }

        [ConfigurationProperty(PropertiesElementName, IsDefaultCollection = false, IsRequired = false)]
        public SimplePropertyElementCollection SimpleProperties
        {
            get { return this[PropertiesElementName] as SimplePropertyElementCollection; }

            set { this[PropertiesElementName] = value; }
        }

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var metadata = configurationObject as Metadata;
            if (metadata == null)
            {
                throw new NullReferenceException("Metadata");
            }

            // The children are filled one after another. An exception from one stops the later
            // ones from running.
            Plugins.Set(metadata.Plugins);
            TrustSettings.Set(metadata.TrustSettings);
            SimpleProperties.Set(metadata.Properties);
        }

        public IConfigObject Get()
        {
            // Properties is fully qualified because inside a ConfigurationElement subclass the
            // bare name resolves to the inherited Properties member, not to the model type.
            return new Metadata
                   {
                       TrustSettings = (TrustSettings)TrustSettings.Get(),
                       Plugins = (Plugins)Plugins.Get(),
                       Properties = (StoreFront.Model.Roaming.Properties)SimpleProperties.Get()
                   };
        }
    }
        
}
