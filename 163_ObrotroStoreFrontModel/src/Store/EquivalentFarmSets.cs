using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// Farm set names are unique, compared with ordinal and case-sensitive equality, and the check
    /// is enforced in InsertItem.
    /// </summary>
    public class EquivalentFarmSets : Collection<EquivalentFarmSet>, IConfigObject
    {
        public EquivalentFarmSets Clone()
        {
            var clonedEquivSet = new EquivalentFarmSets();
            // The items are copied into a new list first, and each cloned set is added through
            // Add, so the name check still runs.
            Items.ToList().ForEach(fs => clonedEquivSet.Add(fs.Clone()));
            return clonedEquivSet;
        }

        public void AddEquivalentFarmSets(EquivalentFarmSet[] equivalentFarmSets)
        {
            // Duplicates are rejected only within the array itself; a name that clashes with an
            // existing entry throws part-way through, leaving earlier sets already added.
            if (equivalentFarmSets == null) { throw new ArgumentNullException("equivalentFarmSets"); }

            if (equivalentFarmSets.GroupBy(n => n.Name).Any(c => c.Count() > 1)) { throw new ArgumentException("The EquivalentFarmSet contains duplicate EquivalentFarmSet names"); }

            CollectionUtils.AddRange(this, equivalentFarmSets);
        }

        /// <summary>
        /// Replaces the whole contents. The argument is checked before Clear, so a bad argument
        /// leaves the current sets in place.
        /// </summary>
        public void SetEquivalentFarmSets(EquivalentFarmSet[] equivalentFarmSets)
        {
            if (equivalentFarmSets == null) { throw new ArgumentNullException("equivalentFarmSets"); }

            // Check for duplicate names
            if (equivalentFarmSets.GroupBy(n => n.Name).Any(c => c.Count() > 1)) { throw new ArgumentException("The EquivalentFarmSet contains duplicate EquivalentFarmSet names"); }

            Clear();
            CollectionUtils.AddRange(this, equivalentFarmSets);
        }

        /// <summary>
        /// The object provided is inserted at the specified index.  This overridden method specifically checks if the intended
        ///   new object will conflict with any other item in the collection.  If a conflict exists then the ArgumentException
        ///   is thrown.  Otherwise, the method invokes the base class implementation of InsertItem.
        /// </summary>
        /// <param name="index">The index of the collection object where the new item will be inserted.</param>
        /// <param name="item">The object to be inserted into the collection.</param>
        /// <exception cref="ArgumentException">If an item with the same name is already present in the collection the ArgumentException is thrown.</exception>
        protected override void InsertItem(int index, EquivalentFarmSet item)
        {
            // Check to see if the Item already exists in the list
            Boolean found = Items.Any(itm => itm.Name.Equals(item.Name));

            if (found)
            {
                throw new ArgumentException("An EquivalentFarmSet with the same name already exists in the EquivalentFarmSets");
            }

            base.InsertItem(index, item);
        }

        /// <summary>
        /// rootFeature must be a StoreService, or the cast throws InvalidCastException.
        /// </summary>
        internal void Validate(IConfigBasedFeature rootFeature)
        {
            StoreService store = (StoreService)rootFeature;

            Items.ForEach(itm => itm.Validate(store));
        }
    }
}
