/*
 * Looks up configuration sections, child elements and keyed collection items for the rest of the
 * library. GetSection parses an optional location prefix. It reads from the static override
 * Configuration when one is set, and otherwise from WebConfigurationManager, or from
 * ConfigurationManager for the app prefix. GetSectionOrDefault and GetSectionOrFail add a type
 * check on top of it. ReadConfigurationFromFile opens a standalone file and installs it as that
 * override, so later GetSection calls anywhere in the process read from that file until the
 * property is reassigned. GetElementFromCollection combines FindKeyProperty and
 * FindIndexerProperty to call a collection's key-typed indexer by reflection.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Obrotro.DeliveryServices.Configuration.Properties;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ServiceLocator;
using System.Web.Configuration;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    /// <summary>
    /// Stores a set of methods related to configuration.
    /// </summary>
    public static class ConfigurationUtil
    {
        /// <summary>
        /// Splitting "app:mail" on this gives the prefix "app" and the section name "mail".
        /// </summary>
        private static readonly char[] LocationSeparator = new[] { ':' };
        /// <summary>
        /// The prefix is compared case-insensitively, so "APP:mail" also selects
        /// ConfigurationManager.
        /// </summary>
        private const string LocationApplication = "app";

        /// <summary>
        /// This is static and shared by the whole process; while it is non-null it takes precedence
        /// over both managers, and the prefix then only serves to pick out the section name.
        /// </summary>
        public static System.Configuration.Configuration OverrideConfiguration { get; set; }

        /// <summary>
        /// Returns null when no section exists, but still throws ConfigurationErrorsException when
        /// a section exists with a different type; the tracer is optional and only receives
        /// warnings.
        /// </summary>
        public static TSection GetSectionOrDefault<TSection>(string path, Tracer tracer = null)
            where TSection : ConfigurationSection
        {
            var section = GetSection(path);
            if (section == null)
            {
                if (tracer != null)
                {
                    tracer.WriteWarning("No section found with path: {0}", path);
                }
                return null;
            }
            var typedSection = section as TSection;
            if (typedSection == null)
            {
                if (tracer != null)
                {
                    tracer.WriteWarning("Section at path: {0} was the wrong type, expected:{1} was:{2}", path, typeof(TSection).Name, section.GetType().Name);
                }
                var message = string.Format(Resources.InvalidSection, path, section.GetType(), typeof(TSection));
                throw new ConfigurationErrorsException(message);
            }
            return typedSection;
        }

        /// <summary>
        /// Behaves like GetSectionOrDefault, except that a missing section also throws
        /// ConfigurationErrorsException.
        /// </summary>
        public static TSection GetSectionOrFail<TSection>(string path, Tracer tracer = null)
			where TSection : ConfigurationSection
        {
            var section = GetSection(path);
            if (section == null)
            {
                if (tracer != null)
                {
                    tracer.WriteWarning("No section found with path: {0}", path);
                }
                var message = string.Format(Resources.NoSectionAtPathFormat, path);
                throw new ConfigurationErrorsException(message);
            }
            var typedSection = section as TSection;
            if (typedSection == null)
            {
                if (tracer != null)
                {
                    tracer.WriteWarning("Section at path: {0} was the wrong type, expected:{1} was:{2}", path, typeof(TSection).Name, section.GetType().Name);
                }
                var message = string.Format(Resources.InvalidSection, path, section.GetType(), typeof(TSection));
                throw new ConfigurationErrorsException(message);
            }
            return typedSection;
        }

        /// <summary>
        /// There are two forms for the path.
        ///     "app:<sectionName>" gets an appSetting
        ///     "<sectionName>" gets a location based configuration section
        /// </summary>
        public static ConfigurationSection GetSection(string path)
        {
            ConfigurationSection result = null;
            // A null or empty path skips all lookups and returns null.
            if (!string.IsNullOrEmpty(path))
            {
                // Worked paths: "app:mail" gives two tokens and ConfigurationManager; "ds:mail"
                // gives two tokens and WebConfigurationManager; "mail" gives one token and
                // WebConfigurationManager; "a:b:c" gives three tokens, falls to the else branch
                // and looks up "a".
                string[] tokens = path.Split(LocationSeparator);
                var webConfig = true;
                string sectionName;

                //
                // If the path has two components, the first should either
                // be "app" (for accessing applicateion settings defined in web.config)
                // or "ds" for accessed locally defined configuration 
                //
                if (tokens.Length == 2)
                {
                    webConfig = String.Compare(tokens[0], LocationApplication, true) != 0;
                    sectionName = tokens[1];
                }
                else
                {
                    sectionName = tokens[0];
                }

                if (OverrideConfiguration != null)
                {
                    result = OverrideConfiguration.GetSection(sectionName);
                }
                else
                {
                    // The as cast yields null when the manager returns something that is not a
                    // ConfigurationSection, so callers treat that the same as a missing section.
                    result = (webConfig
                              ? WebConfigurationManager.GetSection(sectionName)
                              : ConfigurationManager.GetSection(sectionName)) as ConfigurationSection;
                }
            }
            return result;
        }

        /// <summary>
        /// Finds a direct property of the element by exact, case-sensitive name. It returns null
        /// when the element is null, when no name matches, or when the value is not a T, and it
        /// traces each candidate it compares.
        /// </summary>
        public static T GetElement<T>(ConfigurationElement element, string elementName)
            where T : class
        {
            Trace.TraceInformation("Finding name:{0} in element at line {1} in {2}", elementName, element != null ? element.ElementInformation.LineNumber : -1, element != null ? element.ElementInformation.Source : "?");
            if (element != null)
            {
                foreach (PropertyInformation prop in element.ElementInformation.Properties)
                {
                    Trace.TraceInformation("Matching prop with name:{0} against {1} : matches? {2}", prop.Name, elementName, prop.Name.Equals(elementName, StringComparison.Ordinal));
                    if (prop.Name.Equals(elementName, StringComparison.Ordinal))
                    {
                        Trace.TraceInformation("Matching prop with name:{0} against {1} : matches, returns {2}", prop.Name, elementName, (prop.Value as T));
                        return (prop.Value as T);
                    }
                }
            }
            Trace.TraceInformation("No matching prop found against {0}", elementName);
            return null;
        }

        /// <summary>
        /// Works only on collection types decorated with ConfigurationCollectionAttribute, whose
        /// ItemType decides which key property and indexer are used. It returns null when the
        /// attribute or a matching indexer is absent, but throws when the item type has no key
        /// property.
        /// </summary>
        public static ConfigurationElement GetElementFromCollection(ConfigurationElementCollection collection, string index)
        {
            if (collection != null)
            {
                var collectionAttribute =
                    Attribute.GetCustomAttribute(collection.GetType(), typeof (ConfigurationCollectionAttribute)) as
                    ConfigurationCollectionAttribute;
                if (collectionAttribute != null)
                {
                    var itemType = collectionAttribute.ItemType;
                    var keyProperty = FindKeyProperty(itemType);
                    if (keyProperty == null)
                    {
                        Trace.TraceError("Could not find the key for item type: {0}", itemType.FullName);
                        throw new ConfigurationErrorsException(string.Format(Resources.NoKeyForItemFormat, itemType.FullName));
                    }
                    var indexer = FindIndexerProperty(collection.GetType(), keyProperty);
                    if (indexer != null)
                    {
                        // The index string is passed unchanged as the single indexer argument.
                        return indexer.GetValue(collection, new[] { index }) as ConfigurationElement;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Indexers appear to reflection as properties named "Item". Only a one-parameter indexer
        /// whose parameter type equals the key property's type is accepted. For example, with a
        /// string key and both this[int] and this[string] present, this[string] is returned.
        /// </summary>
        public static PropertyInfo FindIndexerProperty(Type elementType, PropertyInfo keyProperty)
        {
            foreach (var prop in elementType.GetProperties())
            {
                if (prop.Name == "Item")
                {
                    var indexParameters = prop.GetIndexParameters();
                    if (indexParameters.Length == 1 && indexParameters[0].ParameterType.Equals(keyProperty.PropertyType))
                    {
                        return prop;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first public property that carries a ConfigurationProperty attribute with
        /// IsKey set, or null when there is none.
        /// </summary>
        public static PropertyInfo FindKeyProperty(Type elementType)
        {
            // Find the actual key
            foreach (PropertyInfo prop in elementType.GetProperties())
            {
                foreach (object att in prop.GetCustomAttributes(typeof(ConfigurationPropertyAttribute), false))
                {
                    if (((ConfigurationPropertyAttribute)att).IsKey)
                    {
                        return prop;
                    }
                }
            }
            return null;
        }

        /// <remarks>
        /// It is important to note that the creation of a mapped Configuration will not copy in a WebConfiguration's location settings.
        ///    The construction of the returned Configuration is currently hardwired to not include any location settings. 
        /// </remarks> 
        public static System.Configuration.Configuration ReadConfigurationFromFile(string configFilePath)
        {
            // Opens the given file as if it were an executable's configuration;
            // ConfigurationUserLevel.None means no per-user files are merged in.
            var configFileMap = new ExeConfigurationFileMap { ExeConfigFilename = configFilePath };

            System.Configuration.Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(configFileMap, ConfigurationUserLevel.None);
            // This side effect makes every later GetSection call read from this file.
            OverrideConfiguration = configuration;
            return configuration;
        }
    }
}
