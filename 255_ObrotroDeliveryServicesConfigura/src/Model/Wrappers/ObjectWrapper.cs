/*
 * Leaf wrapper for values that are not configuration types, such as strings or numbers read from a
 * property. It is not a container, has no children, and rejects every structural change. Because
 * IsChildItem is always false, each public property carrying ConfigurationPropertyAttribute counts
 * as a PS property.
 */
using System;
using System.Linq;

namespace Obrotro.DeliveryServices.ConfigurationProvider.Model.Wrappers
{
    /// <summary>
    /// Actual item.
    /// </summary>
    public class ObjectWrapper : WrapperBase, IItemWrapper
    {
        public ObjectWrapper(object obj, string name) : base(name)
        {
            Object = obj;
        }
        public object Object
        {
            get;
            private set;
        }
        #region IItemWrapper Members

        public bool IsItemContainer
        {
            get { return false; }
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
            return false;
        }

        /// <summary>
        /// Always null, because a leaf has nothing to look up.
        /// </summary>
        public IItemWrapper GetChildObject(string name)
        {
            return null;
        }

        public override object GetItem()
        {
            return Object;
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
        /// Returning false sends every attributed property to the PS property side of WrapperBase.
        /// </summary>
        protected override bool IsChildItem(System.Reflection.PropertyInfo propertyInfo)
        {
            return false;
        }
    }
}
