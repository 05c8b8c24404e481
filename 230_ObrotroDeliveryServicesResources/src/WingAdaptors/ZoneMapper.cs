using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration.Powershell;
using System;
using System.Collections.Generic;
using System.Linq;
using static Obrotro.DeliveryServices.WING.Adaptors.TraceHelper;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    /// <summary>
    /// Zone mapper implementation
    /// </summary>
    public class ZoneMapper : IZoneMapper
    {
        /// <summary>
        /// Zone names are kept in the given order and read as priority, first name highest; an
        /// empty array turns mapping off.
        /// </summary>
        public ZoneMapper(string[] zoneNames, Dictionary<string, HashSet<string>> zoneMap)
        {
            if (zoneNames == null) throw new ArgumentNullException(nameof(zoneNames));
            if (zoneMap == null) throw new ArgumentNullException(nameof(zoneMap));
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("[ZoneMapper::ctor] Zones: {0}", string.Join(", ", zoneNames));
            }
            ZoneNames = zoneNames;
            // Each farm set is copied into a list, so changes the caller makes to its sets
            // afterwards do not reach this mapper.
            ZoneMap = zoneMap.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToList());
        }

        #region IZoneMapper

        private string[] ZoneNames { get; set; }

        private Dictionary<string, List<string>> ZoneMap { get; set; }

        public bool IsMappingRequired => ZoneNames.Length > 0;

        public List<EquivalentFarmSet> ApplyZoneMappingToFarmSets(List<EquivalentFarmSet> configOrderedFarmSets)
        {
            if (configOrderedFarmSets == null) throw new ArgumentNullException(nameof(configOrderedFarmSets));
            // With no zones the caller's list is handed back as is, uncopied and unreordered.
            if (!IsMappingRequired)
            {
                Tracer.WriteVerbose("[ZoneMapper::ApplyZoneMappToFarmSets] No zone names, no mapping required");
                return configOrderedFarmSets;
            }

            /* Earlier filtering/processing will create a copy of the original equivalent farmset returned from the provider.
               The copy(es) will then be acted upon to e.g. process DSL and only return a resource set to connect with containing FS
               objects without an equivalent farm set. 
               Leave the original objects intact wherever possible, modifications to them seem
               to have repercussion across multiple resource sets where the equivalent farm sets have multiple resources                       
            */
            return GetReorderedFarmSets(Copy(configOrderedFarmSets));
        }

        #region zone mapping helpers

        /* Here we must re-order the farmset according to location position */
        private List<EquivalentFarmSet> GetReorderedFarmSets(List<EquivalentFarmSet> configOrderedFarmSets)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("[ZoneMapper::GetReorderedFarmSets] {0} EFS", configOrderedFarmSets.Count);
                foreach (var efs in configOrderedFarmSets)
                {
                    Tracer.WriteVerbose("[ZoneMapper::GetReorderedFarmSets] EFS {0} -> {1}", efs.Name, string.Join(", ", efs.PrimaryFarms));
                }
            }
            // Sets that match a zone are added here in zone priority order; a set that matches
            // zones 1 and 3 lands with zone 1 only, because it is removed from the pool once
            // taken.
            var orderedFarmSetLists = new List<EquivalentFarmSet>();
            /* Iterate for all zones in priority order picking the farmset and move to top of list if it has matching farms */
            foreach (string zone in ZoneNames)
            {
                Tracer.WriteVerbose("[ZoneMapper::GetReorderedFarmSets] For zone {0}", zone);
                if (ZoneMap.TryGetValue(zone, out var zoneFarms))
                {
                    if (Tracer.TraceVerbose)
                    {
                        Tracer.WriteVerbose("[ZoneMapper::GetReorderedFarmSets] Farms: {0}", string.Join(", ", zoneFarms));
                    }
                    /* If a FS has a primary farm matching one of the zone farms then move to finished FS list */
                    var matchingFarmSets = configOrderedFarmSets.Where(fs => fs.PrimaryFarms.Any(pf => zoneFarms.Contains(pf))).ToList();
                    if (Tracer.TraceVerbose)
                    {
                        Tracer.WriteVerbose("[ZoneMapper::GetReorderedFarmSets] EFS: {0}", matchingFarmSets.Count == 0 ? "none" : string.Join(", ", matchingFarmSets.Select(z => z.Name)));
                    }
                    if (matchingFarmSets.Count > 0)
                    {
                        orderedFarmSetLists.AddRange(matchingFarmSets);
                        // Except compares by reference, which holds here because the matched sets
                        // were taken from this same list.
                        configOrderedFarmSets = configOrderedFarmSets.Except(matchingFarmSets).ToList();
                    }
                }
                else
                {
                    Tracer.WriteVerbose("[ZoneMapper::GetReorderedFarmSets] No farms for zone {0}", zone);
                }
            }
            /* Re-order the farms within each zone matched farm set, then append any remaining farm sets in config order */
            orderedFarmSetLists.ForEach(ReorderFarms);
            // Unmatched sets follow in their original config order, so every input set is still
            // returned exactly once.
            orderedFarmSetLists.AddRange(configOrderedFarmSets);
            return orderedFarmSetLists;
        }

        /* Re-order primary farms according to zones and then load balance settings */
        private void ReorderFarms(EquivalentFarmSet farmSet)
        {
            // Zero or one farm means nothing to reorder, and LoadBalanceMode is left unchanged in
            // that case.
            if (farmSet.PrimaryFarms.Count <= 1)
            {
                Tracer.WriteVerbose("[ZoneMapper::ReorderFarms] EFS {0} has a single farm, nothing to do", farmSet.Name);
                return;
            }
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("[ZoneMapper::ReorderFarms] EFS {0} primary farms start order: {1}", farmSet.Name, string.Join(", ", farmSet.PrimaryFarms));
            }
            // Working copy of the primary farms; the list on the set is replaced only at the end.
            var unorderedFarms = new List<string>(farmSet.PrimaryFarms);
            var orderedFarms = new List<string>();
            foreach (string zone in ZoneNames)
            {
                /* Obtain any zone farm, randomize if due to LoadBalanceMode within this loop, we still wish to consider load balance mode even if the farms don't exist. */
                if (ZoneMap.TryGetValue(zone, out var farmList))
                {
                    if (farmSet.LoadBalanceMode == LoadBalanceMode.LoadBalanced)
                    {
                        Tracer.WriteVerbose("[ZoneMapper::RandomizeFarms] EFS {0} is loadbalanced, randomizing farms for zone {1}", farmSet.Name, zone);
                        // Farms inside one zone are shuffled, but zones keep their priority: with
                        // zones A then B, every A farm comes before every B farm.
                        farmList = RandomizeFarms(farmList);
                    }
                    // Zone farms not among this set's primary farms are dropped, so the result
                    // never gains farms.
                    var usePrimaryFarms = farmList.Where(zf => unorderedFarms.Contains(zf)).ToList();
                    orderedFarms.AddRange(usePrimaryFarms);
                    // Removing taken farms means a farm listed under two zones is placed under the
                    // earlier zone only.
                    unorderedFarms = unorderedFarms.Except(usePrimaryFarms).ToList();
                }
            }
            if (farmSet.LoadBalanceMode == LoadBalanceMode.LoadBalanced)
            {
                // Farms that belong to no zone go last, shuffled as well when load balancing is
                // on.
                unorderedFarms = RandomizeFarms(unorderedFarms);
            }
            farmSet.PrimaryFarms = orderedFarms.Concat(unorderedFarms).ToList();
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("[ZoneMapper::ReorderFarms] EFS {0} primary farms end order: {1}", farmSet.Name, string.Join(", ", farmSet.PrimaryFarms));
            }
            // Turned off because the zone order is now final; if it stayed on, later load
            // balancing could shuffle the farms again and lose the zone order.
            farmSet.LoadBalanceMode = LoadBalanceMode.Failover;
        }

        /// <summary>
        /// Lists of zero or one item come back as the same instance; longer lists come back as a
        /// new shuffled list.
        /// </summary>
        private static List<string> RandomizeFarms(List<string> farms)
        {
            if (farms.Count > 1)
            {
                if (Tracer.TraceVerbose)
                {
                    Tracer.WriteVerbose("[ZoneMapper::RandomizeFarms] Farms start order: {0}", string.Join(", ", farms));
                }
                farms = Utilities.RandomUtilities.GetInRandomOrder(farms).ToList();
                if (Tracer.TraceVerbose)
                {
                    Tracer.WriteVerbose("[ZoneMapper::RandomizeFarms] Farms end order: {0}", string.Join(", ", farms));
                }
            }
            return farms;
        }

        /* Note - this is a shallow copy where the farm collections are copied but the string values are not */
        private static List<EquivalentFarmSet> Copy(IEnumerable<EquivalentFarmSet> toCopy)
        {
            // Null farm lists become empty lists, so later Count and Any calls on the copies never
            // meet null.
            return toCopy
                .Select(farmSetToCopy => new EquivalentFarmSet
                {
                    AggregationGroup = farmSetToCopy.AggregationGroup,
                    LoadBalanceMode = farmSetToCopy.LoadBalanceMode,
                    FarmsAreIdentical = farmSetToCopy.FarmsAreIdentical,
                    Name = farmSetToCopy.Name,
                    PrimaryFarms = farmSetToCopy.PrimaryFarms == null ? new List<string>() : new List<string>(farmSetToCopy.PrimaryFarms),
                    BackupFarms = farmSetToCopy.BackupFarms == null ? new List<string>() : new List<string>(farmSetToCopy.BackupFarms),
                })
                .ToList();
        }
        
        #endregion
        #endregion
    }
}
