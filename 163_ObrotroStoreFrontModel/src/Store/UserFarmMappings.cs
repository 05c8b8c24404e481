using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFrontConfiguration;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// Specifies a collection of UserFarmMapping
    /// </summary>
    public class UserFarmMappings : Collection<UserFarmMapping>, StoreFrontConfiguration.Interfaces.IConfigObject, StoreFrontConfiguration.Interfaces.IValidatedConfigObject
    {
        public UserFarmMappings Clone()
        {
            var userFarmMappingsClone = new UserFarmMappings();

            // Each mapping is cloned and re-added through InsertItem, so the copy gets the same
            // duplicate-name check as the source.
            this.Items.ToList().ForEach(ufm => userFarmMappingsClone.Add(ufm.Clone()));
            return userFarmMappingsClone;
        }

        /// <summary>
        /// Adds the User Farm Mappings to the collection
        /// </summary>
        /// <param name="userFarmMappings">The mappings to add</param>
        public void AddUserFarmMappings(UserFarmMapping[] userFarmMappings)
        {
            if (userFarmMappings == null)
                throw new ArgumentNullException("userFarmMappings");

            // Rejects duplicate names within the incoming array before anything is added, so a bad
            // batch leaves the collection unchanged. A name clashing with an existing entry is
            // caught later by InsertItem, possibly after part of the batch was added.
            if ((from n in userFarmMappings
                 group n by n.Name into c
                 where c.Count() > 1
                 select c).Any()) throw new ArgumentException("The UserFarmMapping contains duplicate UserFarmMapping names");

            this.AddRange(userFarmMappings);
        }

        /// <summary>
        ///  Adds the User Farm Mapping 
        /// </summary>
        /// <param name="index">index of the UserFarmMapping</param>
        /// <param name="item">the UserFarmMapping</param>

        protected override void InsertItem(int index, UserFarmMapping item)
        {
            // Names compare with case-sensitive Equals, so "Farm" and "farm" may coexist; an entry
            // with a null Name throws NullReferenceException here.
            if (
                Items.Any(itm => itm.Name.Equals(item.Name)))
            {
                throw new ArgumentException(
                    "A UserFarmMapping with the same name already exists in the UserFarmMappings");
            }
            base.InsertItem(index, item);
        }
        /// <summary>
        /// Performs validation of UserFarmMappings in the collection
        /// </summary>
        /// <param name="rootFeature">The store service the mappings belong to</param>

        public void Validate(StoreFrontConfiguration.Interfaces.IConfigBasedFeature rootFeature)
        {
            // The cast throws InvalidCastException unless the root feature is a StoreService.
            StoreService store = (StoreService)rootFeature;

            // Stops at the first mapping whose validation throws; later mappings go unchecked.
            this.Items.ForEach(itm =>
            {
                itm.Validate(store);
            });

        }
    }
}
