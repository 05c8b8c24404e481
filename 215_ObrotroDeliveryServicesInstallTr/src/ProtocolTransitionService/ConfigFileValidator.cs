/*
 * Checks that a .NET configuration file loads cleanly by opening it and reading every section the
 * configuration system knows of. The constructor opens the file right away, so a bad path fails at
 * construction. Validate then requires the delivery services section group and walks section
 * groups recursively. It loads each section and descends through its elements, nested elements and
 * collections. Validate returns nothing: the walk only forces the configuration system to parse
 * the content, and problems surface as exceptions that callers treat as failed validation.
 */
namespace Obrotro.DeliveryServices.Install.Trolley.Tasks.ProtocolTransitionService
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Web.Configuration;

    public class ConfigFileValidator
    {
        /// <summary>
        /// Null or empty paths throw ArgumentOutOfRangeException, and Load then throws
        /// FileNotFoundException for a path that does not exist, so construction fails for a
        /// missing file.
        /// </summary>
        public ConfigFileValidator(string configFilePath)
        {
            if (String.IsNullOrEmpty(configFilePath))
            {
                throw new ArgumentOutOfRangeException("configFilePath");
            }
            ConfigPath = configFilePath;
            Load();
        }

        private String ConfigPath { get; set; }
        /// <summary>
        /// Set by Load during construction; Validate and the reading helpers all work against this
        /// opened configuration.
        /// </summary>
        public Configuration Configuration { get; private set; }

        /// <summary>
        /// validate the configuration of the project in detail
        /// </summary>
        public void Validate()
        {
            // The file must declare the obrotro.deliveryservices section group before anything
            // else is checked.
            var group = Configuration.GetSectionGroup(@"obrotro.deliveryservices");
            if (group == null)
                throw new ConfigurationErrorsException("NoDeliveryServicesConfigGroup");
            // Both top-level groups and top-level sections are walked; a section inside a group is
            // reached through ReadSectionGroup rather than through the second loop.
            foreach (ConfigurationSectionGroup sectionGroup in Configuration.SectionGroups)
                ReadSectionGroup(Configuration, sectionGroup);
            foreach (ConfigurationSection section in Configuration.Sections)
                ReadSection(Configuration, section);
        }

        /// <summary>
        /// open the configuration file depending on .exe or web type
        /// </summary>
        private void Load()
        {
            if (!File.Exists(ConfigPath))
            {
                throw new FileNotFoundException("ConfigFileNotFound", ConfigPath);
            }
            // The match is case-sensitive and needs a backslash, so a path ending in \Web.config,
            // or a bare web.config, takes the exe branch. A matching web.config is opened by
            // mapping it as the machine configuration file.
            if (ConfigPath.EndsWith(@"\web.config"))
            {
                Configuration = WebConfigurationManager.OpenMappedMachineConfiguration(new ConfigurationFileMap(ConfigPath));
            }
            else
            {
                // Any other file is mapped as an exe configuration with no user-level overlay.
                var configMap = new ExeConfigurationFileMap {ExeConfigFilename = ConfigPath};
                Configuration = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);
            }
        }

        /// <summary>
        /// recursive function for the setting definitions and elements
        /// </summary>
        private void ReadSectionGroup(Configuration config, ConfigurationSectionGroup sectionGroup)
        {
            foreach (ConfigurationSectionGroup group in sectionGroup.SectionGroups)
                ReadSectionGroup(config, group);
            foreach (ConfigurationSection section in sectionGroup.Sections)
                ReadSection(config, section);
        }

        /// <summary>
        /// prepare section and call recursive element reading
        /// </summary>
        private void ReadSection(Configuration config, ConfigurationSection section)
        {
            // GetSection makes the configuration system deserialize the section, and that is where
            // malformed content in the file raises an exception; sections not present in the file
            // are not walked further.
            var readConfigSection = config.GetSection(section.SectionInformation.SectionName);
            if (readConfigSection.ElementInformation.IsPresent)
                ReadElement(readConfigSection);
        }

        /// <summary>
        /// recursive read an element completely
        /// </summary>
        private void ReadElement(ConfigurationElement element)
        {
            // Elements not present in the file are left alone, so values that come only from
            // element defaults are not walked.
            if (element.ElementInformation.IsPresent)
                if (element.ElementInformation.IsCollection)
                {
                    ReadCollection(element);
                }
                else
                {
                    ReadProperties(element);
                }
        }

        /// <summary>
        /// read through a collection of elements
        /// </summary>
        private void ReadCollection(ConfigurationElement element)
        {
            // The element's own properties are read first, then each contained element is read
            // recursively; an element that is not a ConfigurationElementCollection only has its
            // properties read.
            ReadProperties(element);
            var collection = element as ConfigurationElementCollection;
            if (collection != null)
                foreach (ConfigurationElement innerElement in collection)
                    ReadElement(innerElement);
        }

        /// <summary>
        /// extract the properties of an element and test the nested properties
        /// </summary>
        private void ReadProperties(ConfigurationElement element)
        {
            var properties = element.ElementInformation.Properties;
            foreach (PropertyInformation info in properties)
            {
                // Each property is classified by its declared type: collection, nested element, or
                // plain value.
                if (info.Type.IsSubclassOf(typeof(ConfigurationElementCollection)))
                {
                    var colielem = (ConfigurationElementCollection)info.Value;
                    // A collection is walked when it is required, present in the file, or declared
                    // with an empty name.
                    if (info.IsRequired || colielem.ElementInformation.IsPresent || info.Name == string.Empty)
                        ReadCollection(colielem);
                }
                else if (info.Type.IsSubclassOf(typeof(ConfigurationElement)))
                {
                    var subelement = (ConfigurationElement)info.Value;
                    if (info.IsRequired || subelement.ElementInformation.IsPresent)
                        ReadElement(subelement);
                }
                else
                {
                    // Plain values are only touched when they are set in this file, not when they
                    // are inherited or defaulted.
                    if (info.ValueOrigin == PropertyValueOrigin.SetHere)
                    {
                        var val = info.Value;
                    }
                }
            }
        }
    }
}
