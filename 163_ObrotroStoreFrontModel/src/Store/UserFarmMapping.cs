using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFront.Model.Store
{
    /// <summary>
    /// A .NET class representing a user farm mapping configuration.
    /// </summary>
    public class UserFarmMapping : IConfigObject
    {
        /// <summary>
        /// Collections start empty so GroupMembers and FarmSets are never null on a new mapping.
        /// </summary>
        public UserFarmMapping()
        {
            this.FarmSets = new EquivalentFarmSets();
            this.GroupMembers = new Dictionary<string, string>();
        }

        /// <summary>
        /// The name of the user farm mapping configuration.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The list of account group names and their associated SIDs that belong to this user farm mapping configuration.
        /// </summary>
        public Dictionary<string, string> GroupMembers { get; set; }

        /// <summary>
        /// The equivalent farm sets for this user farm mapping configuration.
        /// </summary>
        public EquivalentFarmSets FarmSets { get; set; }

        /// <summary>
        /// Set the user farm mapping configuration group members from a serialized hashtable.
        /// </summary>
        /// <param name="groupMembers">A serialized group membership hashtable.</param>
        public void SetGroupMembers(Hashtable groupMembers)
        {
            if (groupMembers == null)
            {
                throw new ArgumentNullException("groupMembers");
            }
            // Each key and value must be a string or the cast throws; a null key throws in
            // ToDictionary, and the whole dictionary is replaced rather than merged.
            this.GroupMembers = groupMembers.Cast<DictionaryEntry>().ToDictionary(kvp => (string)kvp.Key, kvp => (string)kvp.Value);
        }

        /// <summary>
        /// Add a group member to the user farm mapping configuration.
        /// </summary>
        /// <param name="groupMember">A group member.</param>
        /// <param name="accountSid">The SID of the group.</param>
        public void AddGroupMember(string groupMember, string accountSid)
        {
            if (groupMember == null)
            {
                throw new ArgumentNullException("groupMember");
            }
            // A group name already present throws; a null SID is accepted.
            this.GroupMembers.Add(groupMember, accountSid);
        }

        public UserFarmMapping Clone()
        {
            var clone = new UserFarmMapping
            {
                Name = this.Name,
                GroupMembers = new Dictionary<string, string>(this.GroupMembers),
                FarmSets = this.FarmSets.Clone()
            };
            return clone;
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// The root feature must be a StoreService or the cast throws; each farm set is checked
        /// against that store.
        /// </summary>
        internal void Validate(IConfigBasedFeature rootFeature)
        {
            var store = (StoreService)rootFeature;

            this.FarmSets.ForEach(itm => itm.Validate(store));
        }
    }
}
