using System;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    public class ApplicationAccessMethods :  Collection<string>, IConfigObject
    {
        /// <summary>
        /// Strings are immutable, so copying each one gives an independent clone.
        /// </summary>
        public ApplicationAccessMethods Clone()
        {
            var c = new ApplicationAccessMethods();
            Items.ForEach(c.Add);
            return c;
        }
        /// <summary>
        /// The object provided is inserted at the specified index.  This overridden method specifically checks if the intended
        ///   new object will conflict with any other item in the collection.  If a conflict exists then the ArgumentException
        ///   is thrown.  Otherwise, the method invokes the base class implementation of InsertItem.
        /// </summary>
        /// <param name="index">The index of the collection object where the new item will be inserted.</param>
        /// <param name="item">The object to be inserted into the collection.</param>
        /// <exception cref="ArgumentException">If the object being inserted is already present in the collection (as defined by equals method) the ArgumentException is thrown.</exception>
        protected override void InsertItem(int index, string item)
        {
            // The check is ordinal and case-sensitive, so "Web" and "web" can both be added. A
            // null item throws NullReferenceException only when the list already holds entries.
            bool found = Items.Any(itm => itm.Equals(item));

            if (found)
            {
                throw new ArgumentException("An Application Access Method with the same name already exists in the Store");
            }

            base.InsertItem(index, item);
        }
    }
}
