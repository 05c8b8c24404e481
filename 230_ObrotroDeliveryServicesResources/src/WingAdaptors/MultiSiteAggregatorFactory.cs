/*
 * Builds the aggregator that spreads a query across farm provider chains, arranging the chains
 * into aggregation groupings. CreateAggregator reads the equivalent-farm-set definitions and async
 * enumeration settings from the parameters dictionary and builds the groupings. It then hands
 * them, with the configured multi-farm authentication mode, to a MultiSiteAggregator. Without
 * farm-set definitions, each source becomes its own grouping. With them, sets sharing an
 * aggregation group and backup list merge into one grouping whose farms are resolved by name, and
 * required sources left out of every grouping are appended as single-farm groupings.
 */
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.core.simpleaggregator;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration.Powershell;
using PublicAPI.coreapi;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    public partial class MultiSiteAggregatorFactory : IAggregatorFactory
    {
        /// <summary>
        /// If either parameter is absent or of another type, the as casts yield null; a null
        /// farm-set list makes BuildAggregationGroupings give every source its own grouping.
        /// </summary>
        public IAggregator CreateAggregator(
          StaticEnvironmentAdaptor staticEnv,
          IEnumerable<IProvider> sources,
          com.obrotro.wing.config.Configuration configuration,
          Dictionary<string, object> parameters)
        {
            var equivalentFarmSets = parameters.GetOrDefault(ProviderChainKeys.EquivalentFarmSetsKey) as List<EquivalentFarmSet>;
            var settings = parameters.GetOrDefault(ProviderChainKeys.AsyncSourceEnumerationKey) as IAsyncSourceEnumerationSettings;
            var groupings = BuildAggregationGroupings(sources, equivalentFarmSets);
            var multiSiteAggregator = new MultiSiteAggregator(groupings)
            {
                MultiFarmAuthenticationMode = configuration.GlobalConfig.MultiFarmAuthenticationMode,
                AsyncSourceEnumeration = settings
            };

            return multiSiteAggregator;
        }

        public static List<AggregationGrouping> BuildAggregationGroupings(IEnumerable<IProvider> sources, List<EquivalentFarmSet> farmSets)
        {
            // Materialized once because the sources are enumerated several times below.
            var farmList = sources.ToList();

            if (farmSets == null)
            {
                // Build one source-based farm group for each source.
                return farmList.Select(BuildSourceBasedAggregationGrouping).ToList();
            }

            // Keys each chain by its farm name so names in the farm sets can be resolved; two
            // chains reporting the same farm name make ToDictionary throw ArgumentException.
            var farmLookup = farmList.ToDictionary(p => ProviderUtilities.GetFarmNameFromChain(p), p => p);

            // Sets with the same key merge into one grouping, for example group 'A' with backups
            // ['X','Y'] giving key 'A-X-Y'.
            var groupings = farmSets.GroupBy(GetAggregationGroupKey)
                .Select(group => BuildAggregationGrouping(group.ToList(), farmLookup))
                .ToList();

            // See if there are any farms that are missing from the equivalent farm set definitions.
            var farmsInGroups = groupings.SelectMany(pri => pri.PrimaryFarmCollections).SelectMany(frm => frm.Farms).ToList();
            // Backup farms count as covered too, so a source used only as a backup is not added
            // again below.
            var backupFarmsInGroups = groupings.SelectMany(grp => grp.BackupFarms.Farms).ToList();
            var farmsInGroupings = farmsInGroups.Concat(backupFarmsInGroups);

            // Must contain one or more sources that were explicitly added by client
            var farmsInFarmList = farmList
                .Select(src => new { src, sourceWrappers = ProviderUtilities.FindProvidersByType<ISource>(src) })
                .Where(f => f.sourceWrappers.Any(req => req.IsRequired))
                .Select(f => f.src)
                .ToList();

            // Add single farm collection for each farm that isn't in a grouping already.
            var farmsNotInFarmGroupings = farmsInFarmList.Except(farmsInGroupings);
            // A source is appended only if it holds an ISource marked IsRequired and is not
            // already in a grouping under default equality; optional sources not named in any set
            // are dropped, unlike the null farm-set path where every source is kept.
            groupings.AddRange(farmsNotInFarmGroupings.Select(BuildSourceBasedAggregationGrouping));

            return groupings;
        }

        /// <summary>
        /// Joins the group name and the backup farm names with dashes, so two sets merge only when
        /// both the group and the backup list, in order, match.
        /// </summary>
        private static string GetAggregationGroupKey(EquivalentFarmSet efs)
        {
            return efs.AggregationGroup + "-" + string.Join("-", efs.BackupFarms);
        }

        private static AggregationGrouping BuildSourceBasedAggregationGrouping(IProvider sourceChain)
        {
            // A lone source becomes a one-farm primary collection with an empty backup collection
            // and no group name.
            var farmsCollection = new FarmsCollection(new List<IProvider>() { sourceChain }, LoadBalanceMode.Failover);
            var backupList = new FarmsCollection(new List<IProvider>(), LoadBalanceMode.Failover);

            return new AggregationGrouping()
            {
                AggregationGroup = null,
                PrimaryFarmCollections = new List<FarmsCollection>() { farmsCollection },
                BackupFarms = backupList
            };
        }

        private static AggregationGrouping BuildAggregationGrouping(List<EquivalentFarmSet> efsElements, Dictionary<string, IProvider> sourceLookup)
        {
            // The group name and backups are taken from the first set; every set in the list
            // produced the same key, so they agree with the rest.
            var aggregationGroup = efsElements[0].AggregationGroup;
            var backupFarms = BuildFarmCollection(efsElements[0].BackupFarms, Obrotro.DeliveryServices.ResourcesCommon.Configuration.LoadBalanceMode.Failover, sourceLookup);
            var primaryFarmCollections = new List<FarmsCollection>();

            foreach (var efsElement in efsElements)
            {
                // Identical farms form one load-balanced collection; otherwise each primary farm
                // gets its own collection, so primaries ['F1','F2'] yield two one-farm
                // collections.
                if (efsElement.FarmsAreIdentical)
                {
                    var primaryFarmCollection = BuildFarmCollection(efsElement.PrimaryFarms, efsElement.LoadBalanceMode, sourceLookup);
                    primaryFarmCollections.Add(primaryFarmCollection);
                }
                else
                {
                    var farmCollections = efsElement.PrimaryFarms.Select(primary => BuildFarmCollection(new List<string>() { primary }, efsElement.LoadBalanceMode, sourceLookup));
                    primaryFarmCollections.AddRange(farmCollections);
                }
            }

            return new AggregationGrouping()
            {
                AggregationGroup = aggregationGroup,
                PrimaryFarmCollections = primaryFarmCollections,
                BackupFarms = backupFarms,
            };
        }

        private static FarmsCollection BuildFarmCollection(List<string> farmNames, Obrotro.DeliveryServices.ResourcesCommon.Configuration.LoadBalanceMode loadBalanceMode, Dictionary<string, IProvider> sourceLookup)
        {
            // The configuration enum is converted to the aggregator's LoadBalanceMode by numeric
            // cast, so the two enums' member values must line up.
            return new FarmsCollection(BuildFarmsList(farmNames, sourceLookup), (LoadBalanceMode)loadBalanceMode);
        }
    }
}
