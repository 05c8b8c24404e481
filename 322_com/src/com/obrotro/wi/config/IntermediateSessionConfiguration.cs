/*
 * Compares two snapshots of session-related configuration to decide whether a change is critical.
 * hasCriticalUpdates treats this instance as the new state and the argument as the old one. It
 * reports a change if the farm server sets, the authentication settings or the farm groups differ.
 * Farms are compared loosely, tolerating removals and partial server changes, while groups must
 * match exactly apart from order.
 */
namespace com.obrotro.wi.config
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using com.obrotro.wing.config;

    using Obrotro.DeliveryServices.CoreUtilities;

    public class IntermediateSessionConfiguration
    {
        public AuthenticationConfiguration      AuthenticationConfiguration { get; set; }
        public Dictionary<string, HashSet<string>> FarmConfiguration { get; set; }
        public Dictionary<string, List<string>> FarmGroupsConfiguration { get; set; }

        public bool hasCriticalUpdates(IntermediateSessionConfiguration objectToCompare)
        {
            bool generalConfigChanged = hasFarmConfigChanged(this.FarmConfiguration,
                                                           objectToCompare.FarmConfiguration,
                                                           false);
            // Authentication uses the type's own Equals, called on this instance's value.
            bool authenticationConfigChanged = !this.AuthenticationConfiguration.Equals(objectToCompare.AuthenticationConfiguration);

            bool groupConfigChanged = HaveGroupsChanged(this.FarmGroupsConfiguration, objectToCompare.FarmGroupsConfiguration);

            return (generalConfigChanged || authenticationConfigChanged || groupConfigChanged);
        }

        /// <summary>
        /// Returns true when exactly one map is null, when the new map has more farms, or when some
        /// new farm's server set shares no name with its old set. With isFarmRemovalCritical false,
        /// as hasCriticalUpdates passes, having fewer farms is not a change on its own.
        /// </summary>
        private static bool hasFarmConfigChanged(Dictionary<string, HashSet<string>> newFarms, Dictionary<string, HashSet<string>> oldFarms, Boolean isFarmRemovalCritical)
		{
            if (newFarms == null && oldFarms == null)
            {
                return false;
            }

            if ((newFarms == null) ^ (oldFarms == null))
            {
                return true;
            }

            int numItems = newFarms.Count;
            int numOldItems = oldFarms.Count;

            if (isFarmRemovalCritical && numItems != numOldItems)
            {
                return true;
            }
   
            if (numItems > numOldItems)
            {
                return true;
            }

            // Example: old F={a,b} and new F={b,c} share b, so there is no change, while new F={c}
            // shares nothing and counts as changed. A farm whose set lookup yields null also
            // counts as changed, since the helper then returns false.
            bool hasSetChanged = (from farmName in newFarms.Keys
                                  select new {farmName = farmName, newXmlServiceSet =  newFarms.GetOrDefault(farmName)}
                                  into a
                                  select new {a, oldXmlServiceSet = oldFarms.GetOrDefault(a.farmName)}
                                  into a where !hasSetAnElementFromOldSet(a.a.newXmlServiceSet, a.oldXmlServiceSet)

                                  select a
                              ).Select(a => a.a.newXmlServiceSet).Any();

            return hasSetChanged;
        }

        private static bool hasSetAnElementFromOldSet(HashSet<string>       newNames, IEnumerable<string> oldNames)
        {
            if (newNames == null || oldNames == null)
            {
                return false;
            }

            return oldNames.Any(newNames.Contains);
        }

        /// <summary>
        /// Group maps differ when exactly one is null, when their counts differ, or when any
        /// group's farm list differs.
        /// </summary>
        private static bool HaveGroupsChanged(Dictionary<string, List<string>> newGroups, Dictionary<string, List<string>> oldGroups)
        {
            //check for object nulls and set changed as true if one of them is not null 
            if (newGroups == null || oldGroups == null)
            {
                return (newGroups == null) != (oldGroups == null);
            }

            //check whether old groups has same number of groups as new groups
            bool changed = newGroups.Count != oldGroups.Count;

            //for each group in config check if there is a newer version 
            changed = changed || newGroups.Any(group => HaveGroupsChanged(newGroups.GetOrDefault(group.Key), oldGroups.GetOrDefault(group.Key)));

            return changed;
        }

        /// <summary>
        /// Lists are compared ignoring order, requiring equal counts and every old entry present in
        /// the new list; [x,y] against [y,x] is unchanged, while [x,y] against [x,z] is changed.
        /// </summary>
        private static bool HaveGroupsChanged(List<string> newFarmGroups, List<string> oldFarmGroups)
        {
            //check for object nulls and set changed as true if one of them is not null 
            if ((oldFarmGroups == null) || (newFarmGroups == null))
            {
                return (oldFarmGroups == null) != (newFarmGroups == null);
            }

            //check for farm changes in the groups if the number of groups is same for old and new groups 
            bool changed = (oldFarmGroups.Count != newFarmGroups.Count) || (!oldFarmGroups.TrueForAll(newFarmGroups.Contains));
            
            return changed;
        }
    }
}
