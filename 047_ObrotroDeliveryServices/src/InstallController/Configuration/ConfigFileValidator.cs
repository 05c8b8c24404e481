using System;
using System.Configuration;
using System.Web;
using System.Web.Configuration;
using System.IO;
using Obrotro.DeliveryServices.InstallController.Constants;

namespace Obrotro.DeliveryServices.InstallController.Configuration
{
    /// <summary>
    /// ConfigFileValidator class - This class is responsible for reading a configuration file
    /// and enumerating all sections.  This read process will have the effect of invoking the 
    /// ConfigurationSection.DeserializeSection method associated with the section.
    /// 
    /// Primarily this will invoke the DeserializeSection method used in several configuration
    /// section handlers.  This method of section validation doesn't exist currently in the 
    /// codebase so most sections will only be deserialized here.  
    /// </summary>
    public class ConfigFileValidator
    {
        
        /// <summary>
        /// Loads the file at construction, so a missing file fails here rather than in Validate.
        /// </summary>
        public ConfigFileValidator(string configFilePath)
        {
            if (string.IsNullOrEmpty(configFilePath))
            {
                // Null and empty paths are rejected before any file access.
                throw new ArgumentOutOfRangeException("configFilePath");
            }
            ConfigPath = configFilePath;
            Load();
        }
                
        private string ConfigPath { get; set; }
        public System.Configuration.Configuration Configuration { get; private set; }


        /// <summary>
        /// Validate - responsibility of this method is to read all sections in a configuration file to 
        /// in essence validate that they will all deserialize.
        /// </summary>
        public void Validate()
        {
            // A file without the delivery services group fails validation before any other section
            // is read.
            ConfigurationSectionGroup deliveryServicesGroup = Configuration.GetSectionGroup("obrotro.deliveryservices");
            if (deliveryServicesGroup == null)
            {
                throw new System.Configuration.ConfigurationErrorsException("NoDeliveryServicesConfigGroup");
            }

            // Groups are walked first, then top level sections; both are needed because Sections
            // holds only sections outside any group.
            foreach (ConfigurationSectionGroup sectionGroup in Configuration.SectionGroups)
            {
                ReadSectionGroup(Configuration, sectionGroup);
            }

            foreach (ConfigurationSection section in Configuration.Sections)
            {
                ReadSection(Configuration, section);
            }
        }

        /// <summary>
        /// Load - responsbility of this method is to open the configuration specified in the path. 
        /// Root configuration will be opened using a web.config path specification, any other location
        /// will be considered a normal exe configuration file (for farm management IIS services)
        /// </summary>
        private void Load()
        {
            // Checked up front so a missing file raises FileNotFoundException instead of a
            // configuration error.
            if (!File.Exists(this.ConfigPath))
            {
                throw new FileNotFoundException("ConfigFileNotFound", ConfigPath);
            }

            // Ordinal, case sensitive match on a backslash path: "\Web.config" or a forward slash
            // path falls through to the exe map branch.
            if (ConfigPath.EndsWith("\\web.config") == true)
            {
                // The web.config is opened as if it were the machine configuration, so no parent
                // web.config files are merged in.
                Configuration = WebConfigurationManager.OpenMappedMachineConfiguration(new ConfigurationFileMap(ConfigPath));
            }
            else
            {
                ExeConfigurationFileMap identifier = new ExeConfigurationFileMap();
                identifier.ExeConfigFilename = ConfigPath;
                Configuration = ConfigurationManager.OpenMappedExeConfiguration(identifier, ConfigurationUserLevel.None);
            }
        }

        /// <summary>
        /// ReadSectionGroup - This method will iterate a configuration section group. It first iterates child section
        /// groups before moving onto sections contained in the specified section group.
        /// </summary>
        /// <param name="config"></param>
        /// <param name="sectionGroup"></param>
        private void ReadSectionGroup(System.Configuration.Configuration config, ConfigurationSectionGroup sectionGroup)
        {
            // Depth first: child groups are read before this group's own sections.
            foreach (ConfigurationSectionGroup childGroup in sectionGroup.SectionGroups)
            {
                ReadSectionGroup(config, childGroup);
            }

            foreach (ConfigurationSection section in sectionGroup.Sections)
            {
                ReadSection(config, section);
            }
        }

        /// <summary>
        /// ReadSection - Primary responsibility of this method is to create an instance of the named
        /// configuration section and then enumerate all properties on the configuration element associated
        /// with that section
        /// </summary>
        /// <param name="config"></param>
        /// <param name="section"></param>
        private void ReadSection(System.Configuration.Configuration config, ConfigurationSection section)
        {
            // Fetching the section through GetSection is what makes the framework deserialize it,
            // so a malformed section throws here.
            ConfigurationSection configSection = config.GetSection(section.SectionInformation.SectionName) as System.Configuration.ConfigurationSection;
            // Sections declared but absent from the file are skipped.
            if (configSection.ElementInformation.IsPresent == true)
            {
                ReadElement(configSection);
            }
        }

        /// <summary>
        /// ReadElement - This method is invoked to enumerate a configuration element. First it 
        /// checks to determine if the configuration element is actually present. If so, it then
        /// checks to see if the element specified is a collection or simple type and branches 
        /// to the appropriate method.
        /// </summary>
        /// <param name="element"></param>
        private void ReadElement(ConfigurationElement element)
        {
            // Elements not present in the file are skipped, so defaults are never walked.
            if (element.ElementInformation.IsPresent == true)
            {
                if (element.ElementInformation.IsCollection == true)
                {
                    // this is a configuration element collection
                    ReadCollection(element);
                }
                else
                {
                    // this is a configuration element, drill into every configuration element
                    ReadProperties(element);
                }
            }

        }

        /// <summary>
        /// ReadCollection - This method will enumerate a collection. A collection is simply a property configured in 
        /// a configuration element.  A property of type ConfigurationElementCollection is specified within the 
        /// ConfigurationSection object associated with the specified element
        /// </summary>
        /// <param name="element"></param>
        private void ReadCollection(ConfigurationElement element)
        {
            // The collection's own attributes are read before its items.
            ReadProperties(element);
            ConfigurationElementCollection collection = element as ConfigurationElementCollection;
            if (collection != null)
            {
                foreach (ConfigurationElement childElement in collection)
                {
                    ReadElement(childElement);
                }
            }
        }

        /// <summary>
        /// ReadProperties - Responsibility of this method is to enumerate all members of the specified 
        /// configuration element. Members which are not collections are stored in the PropertyInformationCollection
        /// contained in the specified ConfigurationElement ElementInformationCollection object.
        /// </summary>
        /// <param name="element"></param>
        private void ReadProperties(ConfigurationElement element)
        {
            PropertyInformationCollection properties = element.ElementInformation.Properties;
            foreach (PropertyInformation property in properties)
            {
                
                // if the property is a collection or another configuration element drill into it
                if (property.Type.IsSubclassOf(typeof(ConfigurationElementCollection)))
                {
                    ConfigurationElementCollection collection = (ConfigurationElementCollection)property.Value;
                    // An empty property name marks the default collection, whose items sit
                    // directly inside the parent with no wrapper element, so it is read even when
                    // not flagged present.
                    if ((property.IsRequired == true) || (collection.ElementInformation.IsPresent == true) || (property.Name == string.Empty))
                    {
                        ReadCollection(collection);
                    }
                }
                else if (property.Type.IsSubclassOf(typeof(ConfigurationElement)))
                {
                    ConfigurationElement childElement = (ConfigurationElement)property.Value;
                    // Required child elements are read even when absent, so their validation still
                    // runs.
                    if ((property.IsRequired == true) || (childElement.ElementInformation.IsPresent == true))
                    {
                        ReadElement(childElement);
                    }
                }
                else
                {
                    // read the value of simple properties set in this file
                    if (property.ValueOrigin == PropertyValueOrigin.SetHere)
                    {
                        // Reading Value forces the stored attribute to be converted, surfacing
                        // conversion errors; the result itself is discarded.
                        object value = property.Value;
                    }
                }
            }
        }
    }
}
