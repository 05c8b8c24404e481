/*
 * Holds a snapshot of the farms and the equivalent farm set configuration. The constructor
 * precomputes three lookups: farm name to aggregation group, the set of backup farm names, and
 * aggregation group to its farm sets. The public name queries expand an aggregation group into
 * farm names, ordered within each set by its load-balance mode and the farms' leasing status, with
 * all primaries before all backups. A farm mapped to more than one aggregation group makes
 * construction throw ConfigurationErrorsException, so a bad configuration is caught before any
 * query runs.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration.Powershell;
using Obrotro.DeliveryServices.WING.Adaptors;
using com.obrotro.wi.types;
using com.obrotro.wing.core;
using com.obrotro.wing.util.leasing;
using PublicAPI.coreapi;
using LoadBalanceMode = Obrotro.DeliveryServices.ResourcesCommon.Configuration.LoadBalanceMode;
namespace Obrotro.DeliveryServices.ResourcesCommon.Models
{
    public class FarmSetsContext
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;
        /// <summary>
        /// Null when the constructor received null; GetLeasingStatus and ToString check for that.
        /// </summary>
        private readonly IReadOnlyList<ISource> farms;
        private readonly IReadOnlyList<EquivalentFarmSet> equivalentFarmSets;

        /// <summary>
        /// Built from both the primary and the backup lists of every set, so a farm that appears
        /// only as a backup still resolves to its group.
        /// </summary>
        private readonly Dictionary<string, string> farmNameToAggregationGroup;
        /// <summary>
        /// Only sets with a non-empty AggregationGroup are indexed, so a query for a null or empty
        /// group finds nothing and returns an empty list.
        /// </summary>
        private readonly Dictionary<string, EquivalentFarmSet[]> aggregationGroupToEquivalentFarmSets;
        private readonly HashSet<string> backupFarmNames;

        public FarmSetsContext(IProvider engine, IEnumerable<ISource> farms, IEnumerable<EquivalentFarmSet> equivalentFarmSets)
        {
            Engine = engine;
            this.farms = GetReadOnlyCopy(farms);
            this.equivalentFarmSets = GetReadOnlyCopy(equivalentFarmSets);
            
            // These empty defaults keep the lookup methods usable when equivalentFarmSets is null.
            this.farmNameToAggregationGroup = new Dictionary<string, string>();
            this.backupFarmNames = new HashSet<string>();
            this.aggregationGroupToEquivalentFarmSets = new Dictionary<string, EquivalentFarmSet[]>();

            if (this.equivalentFarmSets != null)
            {
                // Throws if any farm lands in two aggregation groups, so this constructor, and
                // therefore Copy, fails on such configuration.
                this.farmNameToAggregationGroup = GetAggregationGroupsForFarms(this.equivalentFarmSets);
                // Collects backup farm names across all sets, whatever their aggregation group, so
                // IsBackupFarm does not depend on grouping.
                this.backupFarmNames = new HashSet<string>(this.equivalentFarmSets.SelectMany(mny => { return mny.BackupFarms; }));

                this.aggregationGroupToEquivalentFarmSets = this.equivalentFarmSets
                    .Where(efs => !string.IsNullOrEmpty(efs.AggregationGroup))
                    .GroupBy(efs => efs.AggregationGroup)
                    .ToDictionary(group => group.Key, group => group.ToArray());
            }
        }

        /// <summary>
        /// Settable, and passed unchanged into copies, so a copy shares the same provider instance.
        /// </summary>
        public IProvider Engine { get; set; }

        public IReadOnlyList<ISource> Farms
        {
            get
            {
                return this.farms;
            }
        }

        public IReadOnlyList<EquivalentFarmSet> EquivalentFarmSets
        {
            get
            {
                return this.equivalentFarmSets;
            }
        }

        /// <summary>
        /// Reruns the constructor, which copies the lists again and rebuilds every lookup; the
        /// ISource and EquivalentFarmSet objects themselves are shared with the original.
        /// </summary>
        public FarmSetsContext Copy()
        {
            FarmSetsContext copy = new FarmSetsContext(Engine, this.farms, this.equivalentFarmSets);
            return copy;
        }

        public bool IsBackupFarm(string sourceName)
        {
            return this.backupFarmNames.Contains(sourceName);
        }

        public string GetAggregationGroup(string sourceName)
        {
            return this.farmNameToAggregationGroup.GetOrDefault(sourceName);
        }

        /// <summary>
        /// Concatenates the primaries of each set in the group, then the backups of each set,
        /// before removing duplicates. If F2 is primary in one set and backup in another, its
        /// primary placement comes first in the sequence. Leasing status is read again on every
        /// call, not cached.
        /// </summary>
        public List<string> GetAggregationFarmsNames(string aggregationGroup)
        {
            EquivalentFarmSet[] efs = this.aggregationGroupToEquivalentFarmSets.GetOrDefault(aggregationGroup);
            if (efs.IsNullOrEmpty() == false)
            {
                return this.GetAggregationPrimaryFarmsNames(efs).Concat(this.GetAggregationBackupFarmsNames(efs)).DistinctPreservingOrder().ToList();
            }
            
            return new List<string>();
        }

        public List<string> GetAggregationPrimaryFarmsNames(string aggregationGroup)
        {
            EquivalentFarmSet[] efs = this.aggregationGroupToEquivalentFarmSets.GetOrDefault(aggregationGroup);
            if (efs.IsNullOrEmpty() == false)
            {
                return this.GetAggregationPrimaryFarmsNames(efs).DistinctPreservingOrder().ToList();
            }

            return new List<string>();
        }

        public List<string> GetAggregationBackupFarmsNames(string aggregationGroup)
        {
            EquivalentFarmSet[] efs = this.aggregationGroupToEquivalentFarmSets.GetOrDefault(aggregationGroup);
            if (efs.IsNullOrEmpty() == false)
            {
                return this.GetAggregationBackupFarmsNames(efs).DistinctPreservingOrder().ToList();
            }

            return new List<string>();
        }

        public override string ToString()
        {
            string farms = this.Farms == null ? string.Empty : this.Farms.Select(f => f.GetFarmNameFromChain()).ToArrayString(",");
            string equivalentFarms = this.EquivalentFarmSets.ToArrayString(",");
            return $"Farms: {farms}; EquivalentFarmSets: {equivalentFarms}";
        }

        private static Dictionary<string, string> GetAggregationGroupsForFarms(IEnumerable<EquivalentFarmSet> farmSetElements)
        {
            // For each aggregation group, merges the primary and backup names of all its sets into
            // one distinct list.
            var groupsToFarms = farmSetElements.Select(efs => new { AggGroup = efs.AggregationGroup, FarmNames = efs.PrimaryFarms.Concat(efs.BackupFarms) })
                .GroupBy(x => x.AggGroup, x => x.FarmNames)
                .Select(pair => new { AggGroup = pair.Key, FarmNames = pair.SelectMany(fns => fns).Distinct().ToList() })
                .ToList();

            // Inverts that map into farm name to its distinct groups. A farm in two sets that
            // share group A gets [A], while a farm in sets with groups A and B gets [A, B].
            var farmsToGroups = groupsToFarms.SelectMany(groupToFarms => groupToFarms.FarmNames.Select(fn => new { FarmName = fn, AggGroup = groupToFarms.AggGroup }))
                .GroupBy(farmAndGroup => farmAndGroup.FarmName, farmAndGroup => farmAndGroup.AggGroup)
                .Select(group => new { FarmName = group.Key, AggGroups = group.Distinct().ToList() })
                .ToList();

            // Any farm with two or more groups is a conflict; a null group and a named group count
            // as two.
            var conflictingPairs = farmsToGroups
                                                                         .Where(ff => ff.AggGroups.Count > 1)
                                                                         .ToList();

            if (conflictingPairs.Any())
            {
                // Logs the configuration error once, traces each conflict only when error tracing
                // is enabled, and then throws an exception listing every offending farm.
                ResourcesLogger.LogInvalidOrMissingConfigurationSectionError("userFarmMappings");
                if (Tracer.TraceError)
                {
                    foreach (var conflictPair in conflictingPairs)
                    {
                        Tracer.WriteError("Farm '{0}' belongs to more than one aggregation groups: {1}", 
                            conflictPair.FarmName, conflictPair.AggGroups.ToArrayString(","));
                    }
                }

                string unexpectedFarms = conflictingPairs.Select(f => f.FarmName).ToArrayString(",");
                throw new ConfigurationErrorsException(ResourcesLocaliser.ConflictingAggregationGroups(unexpectedFarms));
            }

            // After the conflict check, each farm has exactly one group, so taking index 0 loses
            // nothing.
            return farmsToGroups.ToDictionary(f => f.FarmName, f => f.AggGroups[0]);
        }

        private IEnumerable<string> GetAggregationPrimaryFarmsNames(IEnumerable<EquivalentFarmSet> efss)
        {
            return efss.SelectMany(efs => this.GetFarmNames(efs.PrimaryFarms, efs.LoadBalanceMode)).ToList();
        }

        private IEnumerable<string> GetAggregationBackupFarmsNames(IEnumerable<EquivalentFarmSet> efss)
        {
            return efss.SelectMany(efs => this.GetFarmNames(efs.BackupFarms, efs.LoadBalanceMode)).ToList();
        }

        private IEnumerable<string> GetFarmNames(IEnumerable<string> farmNames, LoadBalanceMode loadBalanceMode)
        {
            // Pairs each name with its current leasing status so the ordering utilities can rank
            // the names.
            List<ServiceWithStatus<string>> farmsWithLeasingStatus = farmNames.Select(farmName => new ServiceWithStatus<string>(farmName, this.GetLeasingStatus(farmName))).ToList();

            // Only LoadBalanced uses load-balance ordering; any other mode falls through to
            // failover ordering.
            if (loadBalanceMode == LoadBalanceMode.LoadBalanced)
            {
                return LeasingStatusUtilities.GetServicesInLoadBalanceOrder(farmsWithLeasingStatus);
            }
            else
            {
                return LeasingStatusUtilities.GetServicesInFailoverOrder(farmsWithLeasingStatus);
            }
        }

        /// <summary>
        /// Returns default(LeasingStatus) when Farms is null, when no farm has this exact name
        /// (string.Equals is ordinal), or when the match is not an IMpsSource.
        /// </summary>
        private LeasingStatus GetLeasingStatus(string farmName)
        {
            LeasingStatus status = default(LeasingStatus);
            if (this.Farms != null)
            {
                IMpsSource sourceFarm = this.Farms.FirstOrDefault(f => farmName.Equals(f.Name)) as IMpsSource;
                if (sourceFarm != null)
                {
                    status = sourceFarm.LeasingStatus;
                }
            }

            return status;
        }

        /// <summary>
        /// Returns null for null input, which is why the farms and equivalentFarmSets fields can be
        /// null.
        /// </summary>
        private IReadOnlyList<T> GetReadOnlyCopy<T>(IEnumerable<T> original)
        {
            if (original != null)
            {
                return new List<T>(original).AsReadOnly();
            }

            return null;
        }
    }
}
