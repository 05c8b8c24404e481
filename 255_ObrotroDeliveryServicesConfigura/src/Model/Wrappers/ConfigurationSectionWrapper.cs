/*
 * Wraps a ConfigurationSection. Its properties of element or collection type are children, and its
 * other attributed properties are PS properties handled by WrapperBase. Child lookup resolves a
 * property by name and wraps its current value. Structural changes throw NotSupportedException.
 */
using System;
using System.Configuration;
using System.Reflection;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers
{
    public class ConfigurationSectionWrapper : WrapperBase, IItemWrapper
    {
        public ConfigurationSectionWrapper(ConfigurationSection configurationSection, string name) : base(name)
        {
            ConfigurationSection = configurationSection;
        }
        public ConfigurationSection ConfigurationSection { get; private set; }

        #region IItemWrapper Members

        public bool IsItemContainer
        {
            get { return true; }
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="name"></param>
        public void Remove(string name)
        {
            throw new NotSupportedException("Can not remove from Configuration Element Collection");
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void AddNewItem(string name, object value)
        {
            throw new NotSupportedException();
        }

        public bool HasChildItems()
        {
            return true;//true, even if none exist...
        }

        public IItemWrapper GetChildObject(string name)
        {
            // Whatever property is found is wrapped by its value's runtime type, so a non-element
            // property gives an ObjectWrapper.
            PropertyInfo pi = ReflectionHelper.GetPropertyInfo(ConfigurationSection, name);
            if (pi != null)
            {
                return ItemWrapperFactory.Create(pi.GetValue(ConfigurationSection, null), pi.Name);
            }
            return null;
        }

        public override object GetItem()
        {
            return ConfigurationSection;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void SetItem(string name, object value)
        {
            throw new NotSupportedException();
        }

        #endregion


        protected override bool IsChildItem(System.Reflection.PropertyInfo propertyInfo)
        {
            // The base class can pass a null property from a failed name lookup, and null is
            // treated as neither child nor PS property.
            if (propertyInfo == null)
            {
                return false;
            }
            //we want to show child objects that are config elements or collections... 
            if (propertyInfo.PropertyType.IsSubclassOf(typeof(ConfigurationElement)))
            {
                return true;
            }
            if (propertyInfo.PropertyType.IsSubclassOf(typeof(ConfigurationElementCollection)))
            {
                return true;
            }
            return false;
        }
    }
}
