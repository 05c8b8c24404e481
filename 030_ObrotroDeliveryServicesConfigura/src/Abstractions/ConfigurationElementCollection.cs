/*
 * Wraps the framework's untyped element collection in one typed by key and element. The key of
 * each element is read by reflection from the first public property of TElement whose
 * ConfigurationProperty attribute has IsKey set. That property is looked up once per closed
 * generic type and cached in a static field. While loading, the framework calls the untyped
 * GetElementKey and CreateNewElement overrides, which forward to the typed key lookup and the
 * parameterless constructor. Add, Remove, Clear and the index getter forward to the base storage
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Reflection;

using Obrotro.DeliveryServices.Configuration.Properties;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.Configuration.Abstractions
{
    public abstract class ConfigurationElementCollection<TKey, TElement> : ConfigurationElementCollection
        where TElement : ConfigurationElement, new()
    {
        #region ConfigurationElementCollection overrides

        protected virtual TKey GetElementKey(TElement element)
        {
            // This is checked on each call rather than when the static field is set, so a TElement
            // without a key property fails only once a key is first needed, such as on Add or
            // while loading.
            if (keyProperty == null)
            {
                Trace.TraceError("{0} has no property marked IsKey, unable to find key property", typeof(TElement).FullName);
                throw new Exception(string.Format(Resources.NoPropertyIsKeyFormat, typeof(TElement).FullName));
            }

            // The cast throws InvalidCastException if the key property's type is not TKey.
            return (TKey) keyProperty.GetValue(element, null);
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The framework passes elements it created through CreateNewElement, so the cast to
            // TElement holds for loaded items.
            return GetElementKey((TElement) element); // Use static type
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new TElement();
        }

        /// <summary>
        /// Reporting false lets the public Add, Remove and Clear change the collection through the
        /// base methods.
        /// </summary>
        public override bool IsReadOnly()
        {
            return false;
        }

        #endregion

        public void Clear()
        {
            BaseClear();
        }

        public void Add(TElement element)
        {
            BaseAdd(element);
        }

        public void Remove(TKey key)
        {
            BaseRemove(key);
        }

        public TElement this[int index]
        {
            get { return (TElement) BaseGet(index); }
        }

        public ReadOnlyCollection<TElement> Entries()
        {
            // The list is a snapshot, so later Add or Remove calls do not change a collection
            // already returned.
            List<TElement> entries = this.Cast<TElement>().ToArray().ToList();
            return new ReadOnlyCollection<TElement>(entries);
        }

        /// <summary>
        /// This is null when no property is marked IsKey; GetElementKey turns that into an
        /// exception.
        /// </summary>
        private static readonly PropertyInfo keyProperty = FindKeyProperty(typeof (TElement));

        protected static PropertyInfo FindKeyProperty(Type elementType)
        {
            return elementType.GetProperties().FirstOrDefault(IsKeyProperty);
        }

        static bool IsKeyProperty(PropertyInfo propertyInfo)
        {
            var attributes = ElementAttributes<ConfigurationPropertyAttribute>(propertyInfo);
            return attributes.Any(attribute => attribute.IsKey);
        }

        static IEnumerable<T> ElementAttributes<T>(ICustomAttributeProvider attributeProvider)
        {
            return attributeProvider.GetCustomAttributes(typeof(T), false).Cast<T>();
        }
    }
}
