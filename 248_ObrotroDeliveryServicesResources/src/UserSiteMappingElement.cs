/*
 * Maps users to farm sets in configuration: each mapping has a key name, a collection of groups,
 * each with a name and a SID, and a collection of equivalent farm sets. It converts to and from
 * the store model UserFarmMapping and passes the farm sets through
 * EquivalentFarmSetElementCollection. IsForEveryone reports whether any of its groups returns true
 * from IsEveryone.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    using System;
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using System.Linq;

    public class UserSiteMappingElement : ConfigurationElement, IConfigManagement
    {
        private const string NameAttribute = "name";
        private const string EquivalentFarmSetsElementName = "equivalentFarmSets";
        private const string GroupsElementName = "groups";

        [ConfigurationProperty(NameAttribute, IsKey = true, IsRequired = true, DefaultValue = "_")]
        [PathNameProperty]
        public string Name
        {
            get { return (String)this[NameAttribute]; }
            set { this[NameAttribute] = value; }
        }

        [ConfigurationProperty(GroupsElementName, IsRequired = true, IsDefaultCollection = true)]
        public GroupElementCollection Groups
        {
            get { return this[GroupsElementName] as GroupElementCollection; }
            set { this[GroupsElementName] = value; }
        }

        [ConfigurationProperty(EquivalentFarmSetsElementName)]
        public EquivalentFarmSetElementCollection EquivalentFarmSetsElement
        {
            get { return this[EquivalentFarmSetsElementName] as EquivalentFarmSetElementCollection; }
            set { this[EquivalentFarmSetsElementName] = value; }
        }

        /// <summary>
        /// Returns true as soon as one group's IsEveryone returns true, and false when there are no
        /// groups.
        /// </summary>
        public bool IsForEveryone()
        {
            return Groups.Entries().Any(grp => grp.IsEveryone());
        }


        /// <summary>
        /// Accepts only a UserFarmMapping; null or another type throws before anything changes.
        /// </summary>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            UserFarmMapping obj = configurationObject as UserFarmMapping;

            if (obj == null)
            {
                throw new NullReferenceException("UserFarmMapping");
            }
            Name = obj.Name;
            Groups.Clear();
            // The old groups are cleared first, then each GroupMembers pair becomes one
            // GroupElement, with the key as its name and the value as its SID.
            obj.GroupMembers.ToList().ForEach(gm => Groups.Add(new GroupElement() {Name = gm.Key, Sid = gm.Value}));
            // The farm-set collection clears itself and rebuilds from the model's FarmSets.
            EquivalentFarmSetsElement.Set(obj.FarmSets);
        }

        public IConfigObject Get()
        {
            // Groups go back into a dictionary keyed by name, so two groups with the same name
            // make ToDictionary throw; the farm sets come back from the collection's Get.
            var config = new UserFarmMapping
                {
                    Name = Name,
                    GroupMembers = Groups.Entries().ToDictionary(itm => itm.Name, itm => itm.Sid),
                    FarmSets = (EquivalentFarmSets) EquivalentFarmSetsElement.Get()
                };
            return config;
        }
    }
}
