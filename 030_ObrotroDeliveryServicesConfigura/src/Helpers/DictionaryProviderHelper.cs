/*
 * Flattens an object's configuration properties into a string-to-string dictionary by reflection.
 * Each public property with a ConfigurationProperty attribute and no DictionaryIgnoreProperty
 * attribute adds an entry. The entry is named by its DictionaryAttribute name when present, and
 * otherwise by its configuration name. Nested IDictionaryProvider values are merged in,
 * IDictionaryArrayProvider values become one comma-joined entry, and any other value is added as
 * its non-empty ToString text.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Configuration.Helpers
{
    public static class DictionaryProviderHelper
    {
        public static IDictionary<string, string> GetDictionary(object source)
        {
            var dictionary = new Dictionary<string, string>();

            PropertyInfo[] properties = source.GetType().GetProperties();

            foreach (PropertyInfo propertyInfo in properties)
            {
                bool shouldIgnore = HasCustomAttribute<DictionaryIgnorePropertyAttribute>(propertyInfo, true);
                if (shouldIgnore) continue;

                ConfigurationPropertyAttribute configurationPropertyAttribute = FirstCustomAttribute<ConfigurationPropertyAttribute>(propertyInfo, true);
                // Properties without a ConfigurationProperty attribute, such as the element's own
                // framework properties, are skipped here.
                if (configurationPropertyAttribute == null) continue;

                DictionaryAttributeAttribute dictionaryAttribute = FirstCustomAttribute<DictionaryAttributeAttribute>(propertyInfo, true);
                // This name is used only for array and plain values; entries merged from a nested
                // provider keep the keys that provider chose.
                string name = dictionaryAttribute != null ? dictionaryAttribute.Name : configurationPropertyAttribute.Name;

                Type propertyType = propertyInfo.PropertyType;
                object propertyValue = propertyInfo.GetValue(source, null);

                // The branch is chosen by the declared property type, not by the runtime type of
                // the value.
                if (typeof(IDictionaryProvider).IsAssignableFrom(propertyType))
                {
                    var dictionaryProvider = (IDictionaryProvider)propertyValue;
                    dictionary.AddAll(dictionaryProvider.ToDictionary());
                }
                else if (typeof(IDictionaryArrayProvider).IsAssignableFrom(propertyType))
                {
                    var dictionaryArrayProvider = (IDictionaryArrayProvider)propertyValue;

                    if (dictionaryArrayProvider != null)
                    {
                        var array = dictionaryArrayProvider.ToArray();
                        if (array != null)
                        {
                            // An empty array is added as an empty string only when IncludeIfEmpty
                            // is set; otherwise it is left out.
                            bool includeEmptyArray = dictionaryAttribute != null && dictionaryAttribute.IncludeIfEmpty;
                            if (array.Length > 0 || includeEmptyArray)
                            {
                                // For example, ["a","b"] is stored as "a,b"; Dictionary.Add throws
                                // ArgumentException if the name is already present.
                                dictionary.Add(name, string.Join(",", array));
                            }
                        }
                    }
                }
                else
                {
                    string value = propertyValue.ToString();
                    // An empty ToString result adds no entry.
                    if (!String.IsNullOrEmpty(value))
                    {
                        dictionary.Add(name, value);
                    }
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Only the first matching attribute is returned, or null when there is none.
        /// </summary>
        private static T FirstCustomAttribute<T>(ICustomAttributeProvider attributeProvider, bool inherit) where T : class
        {
            var attributes = attributeProvider.GetCustomAttributes(typeof(T), inherit);
            if (attributes.Length == 0)
            {
                return null;
            }

            return attributes[0] as T;
        }

        private static bool HasCustomAttribute<T>(ICustomAttributeProvider attributeProvider, bool inherit) where T : class
        {
            var attributes = attributeProvider.GetCustomAttributes(typeof(T), inherit);
            return attributes.Length > 0;
        }
    }
}
