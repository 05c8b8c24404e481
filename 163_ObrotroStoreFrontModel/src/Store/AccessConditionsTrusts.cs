using System;
using System.Collections.ObjectModel;
using System.Linq;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// Server names are unique ignoring case; adding a duplicate throws, so a clone built with Add
    /// keeps the same rule.
    /// </summary>
    public class AccessConditionsTrusts : Collection<AccessConditionsTrust>, IConfigObject
    {
        /// <summary>
        /// The object provided is inserted at the specified index.  This overridden method specifically checks if the intended
        ///   new object will conflict with any other item in the collection.  If a conflict exists then the ArgumentException
        ///   is thrown.  Otherwise, the method invokes the base class implementation of InsertItem.
        /// </summary>
        /// <param name="index">The index of the collection object where the new item will be inserted.</param>
        /// <param name="item">The object to be inserted into the collection.</param>
        /// <exception cref="ArgumentException">If an item with the same server name (ignoring case) is already present in the collection the ArgumentException is thrown.</exception>
        protected override void InsertItem(int index, AccessConditionsTrust item)
        {
            // Check to see if the Item already exists in the list
            var found = Items.Any(itm => itm.ServerName.Equals(item.ServerName, StringComparison.OrdinalIgnoreCase));

            // The check is case-insensitive, so "GW1" and "gw1" clash. Add goes through InsertItem
            // as well, so it is checked too.
            if (found)
            {
                throw new ArgumentException(string.Format("Server name {0} already exists in AccessConditionsTrusts.", item.ServerName));
            }

            // The item is inserted only when no name clashes.
            base.InsertItem(index, item);
        }

        public AccessConditionsTrusts Clone()
        {
            var clonedAct = new AccessConditionsTrusts();
            // The source already has no duplicates, so re-adding the cloned items cannot throw.
            Items.ForEach(itm => clonedAct.Add(itm.Clone()));

            return clonedAct;
        }

        public AccessConditionsTrusts()
            : base()
        {
        }
    }
}
