/*
 * Provides reflection helpers for the attributes on configuration types. They find a collection's
 * element type from ConfigurationCollectionAttribute, find the string property marked as key, and
 * detect OrderedCollectionAttribute. The collection wrapper uses these results to decide whether
 * children are named by position or by key, and to read and write element keys.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Diagnostics;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Helpers
{
    /// <summary>
    /// Some helper methods for dealing with configuration classes.
    /// </summary>
    static class ConfigurationHelper
    {
        internal static ConfigurationPropertyAttribute[] GetConfigAttributes(PropertyInfo propertyInfo)
        {
           // The typed overload of GetCustomAttributes returns an array of the requested attribute
           // type, so the as-cast yields an empty array rather than null when the property has no
           // such attribute.
           return propertyInfo.GetCustomAttributes(typeof(ConfigurationPropertyAttribute), true) as ConfigurationPropertyAttribute[];
        }

        private static ConfigurationCollectionAttribute[] GetConfigurationCollectionAttributes(ConfigurationElementCollection collection)
        {
            return collection.GetType().GetCustomAttributes(typeof(ConfigurationCollectionAttribute), true) as ConfigurationCollectionAttribute[];
        }
        internal static bool IsOrderedCollection(ConfigurationElementCollection collection)
        {
            System.Type type = collection.GetType();
            var attributes = type.GetCustomAttributes(typeof(OrderedCollectionAttribute), true) as OrderedCollectionAttribute[];
            // True when the collection's runtime type, or a base type via inherit true, carries
            // OrderedCollectionAttribute. This single flag sends the collection wrapper down its
            // index-based path instead of its key-based one.
            return (attributes != null && attributes.Length > 0);
        }
        internal static PropertyInfo GetKeyProperty(ConfigurationElementCollection collection)
        {
            // The element type comes only from the collection's ConfigurationCollectionAttribute.
            // Without that attribute no key property can be found, and callers fall back to
            // GetElementKey.
            Type type = GetCollectionElementType(collection);
            if (type == null)
            {
                Trace.WriteLine("Unable to find type for collection.");
                return null;
            }
            var props = type.GetProperties();
            return GetKeyProperty(props);
        }
        internal static PropertyInfo GetKeyProperty(ConfigurationElement element)
        {
            var props = element.GetType().GetProperties();
            return GetKeyProperty(props);
        }
        /// <summary>
        /// Returns the first property, in GetProperties order, whose ConfigurationPropertyAttribute
        /// has IsKey set. A key property whose type is not string throws NotSupportedException
        /// rather than being skipped, so later properties are never examined. Returns null when no
        /// property is marked as key.
        /// </summary>
        private static PropertyInfo GetKeyProperty(IEnumerable<PropertyInfo> properties)
        {
            foreach (PropertyInfo pi in properties)
            {
                ConfigurationPropertyAttribute[] configAttributes = GetConfigAttributes(pi);
                if (configAttributes != null)
                {
                    foreach (ConfigurationPropertyAttribute attr in configAttributes)
                    {
                        if (attr.IsKey)
                        {
                            if (typeof(String).Equals(pi.PropertyType))
                            {
                                return pi;
                            }
                            throw new NotSupportedException(string.Format("Key property type for collection '{0}' not String", pi.DeclaringType.FullName));
                        }
                    }
                }
            }
            return null;
        }

        private static Type GetCollectionElementType(ConfigurationElementCollection collection)
        {
            ConfigurationCollectionAttribute[] configCollAttributes = GetConfigurationCollectionAttributes(collection);
            // Only the first attribute's ItemType is used, because the loop returns on its first
            // pass. An empty attribute array gives null.
            foreach (ConfigurationCollectionAttribute collAttr in configCollAttributes)
            {
                return collAttr.ItemType;
            }
            return null;
        }
    }
}
