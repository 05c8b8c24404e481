/*
 * Wraps a single ConfigurationElement as a container whose children are its properties of
 * ConfigurationElement type, including nested collections. Its other attributed properties are
 * read and written as PS properties through WrapperBase. Structural changes through Remove,
 * AddNewItem and SetItem throw NotSupportedException.
 */
using System;
using System.Configuration;
using System.Reflection;
using Obrotro.DeliveryServices.ConfigurationProvider.Helpers;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers
{
    public class ConfigurationElementWrapper : WrapperBase, IItemWrapper
    {
        public ConfigurationElementWrapper(ConfigurationElement element, string name) : base(name)
        {
            ConfigurationElement = element;
        }

        public ConfigurationElement ConfigurationElement { get; private set; }


        #region IItemWrapper Members

        public bool IsItemContainer
        {
            get { return true; }
        }

        public IItemWrapper GetChildObject(string name)
        {
            // Any property the helper finds is wrapped by the runtime type of its value. A plain
            // value property therefore yields an ObjectWrapper, named with the property's declared
            // name.
            PropertyInfo pi = ReflectionHelper.GetPropertyInfo(ConfigurationElement, name);
            if (pi != null)
            {
                return ItemWrapperFactory.Create (pi.GetValue(ConfigurationElement,null),pi.Name);
            }
            return null;
        }
        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="name"></param>
        public void Remove(string name)
        {
            throw new NotSupportedException();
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
        /// <summary>
        /// Reports true without inspecting the element's properties.
        /// </summary>
        public bool HasChildItems()
        {
            return true;
        }

        public override object GetItem()
        {
            return ConfigurationElement;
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

        /// <summary>
        /// Because ConfigurationElementCollection derives from ConfigurationElement,
        /// collection-typed properties also count as children.
        /// </summary>
        protected override bool IsChildItem(System.Reflection.PropertyInfo propertyInfo)
        {
            return (propertyInfo.PropertyType.IsSubclassOf(typeof(ConfigurationElement)));
        }
    }
}
