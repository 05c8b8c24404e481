using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using com.obrotro.wing.core;
using PublicAPI.coreapi;

namespace com.obrotro.wing.core.simpleaggregator
{
    /// <summary>
    /// An IFarmCursor enumeration which returns the best result of each farm collection.
    /// The order the farms are enumerated in is as follows:
    /// 1) Eligible farms within the farm aggregation groups
    /// 2) Backup farms
    /// Within each farm collection the farms are queried in order until one succeeds. The result returned is
    /// the first successful result, otherwise the first source error, the first bound farm result or the first result.
    /// When a single result is queried, a result whose first resource carries the secondary keyword
    /// is returned after the other results of the aggregation group.
    /// The backup farms are enumerated only if no primary farm collection succeeded.
    /// </summary>
    public class BestFarmCursor : IFarmCursor
    {
        private readonly List<AggregationGrouping> aggregationGroupings;
        private readonly Query.QuerySelectType queryType;

        private const string SecondaryResourceKeyword = "Secondary";
        private const string PrimaryResourceKeyword = "Primary";

        public BestFarmCursor(List<AggregationGrouping> aggregationGroupings, Query.QuerySelectType queryType = Query.QuerySelectType.All)
        {
            if (aggregationGroupings == null)
            {
                throw new ArgumentNullException("aggregationGroupings");
            }

            this.aggregationGroupings = aggregationGroupings;
            this.queryType = queryType;
        }

        /// <summary>
        /// Returns the enumeration results from all the eligible providers.
        /// </summary>
        /// <param name="farmQuerier">The ranking function which returns results from a provider.</param>
        /// <returns>The query results for each farm.</returns>
        public IEnumerable<EnumerationResultEx> GetResults(Func<IProvider, EnumerationResultEx> farmQuerier)
        {
            // Evaluation is lazy: no farm is queried until the caller enumerates, and groups are
            // queried one after another in list order.
            return aggregationGroupings.SelectMany(ag => GetGroupingResults(ag, farmQuerier));
        }

        /// <summary>
        /// Represents the tasks which will need to be completed to aggregate a given AggregationGrouping.
        /// Gets all resources from each primary farms collection.
        /// Falls back on backup farms if no primary farm collection succeeds.
        /// </summary>
        /// <param name="currentGrouping">The current farm aggregation group.</param>
        /// <param name="farmQuerier">Function to retrieve the results of querying a provider.</param>
        /// <returns>An IEnumerable object of EnumerationResultEx</returns>
        private IEnumerable<EnumerationResultEx> GetGroupingResults(AggregationGrouping currentGrouping, Func<IProvider, EnumerationResultEx> farmQuerier)
        {
            // Set true once any primary collection returns a non-failed result; only then are the
            // backup farms skipped.
            var anyPrimaryFarmSucceeded = false;
            EnumerationResultEx nonPreferredResourceResult = null;
            foreach (var farmsCollection in currentGrouping.PrimaryFarmCollections)
            {
                var result = this.GetBestResult(farmsCollection, farmQuerier);
                if (result != null)
                {
                    // A failed result is still yielded, so the caller sees an error for that
                    // collection even when another collection succeeds.
                    anyPrimaryFarmSucceeded = anyPrimaryFarmSucceeded || !result.IsFailed;
                    // Any query type other than All or Single yields nothing from the primary
                    // collections.
                    if (this.queryType == Query.QuerySelectType.All)
                    {
                        yield return result;
                    }
                    else if (this.queryType == Query.QuerySelectType.First)
                    {
                        // Only the last secondary result is kept; an earlier one is overwritten
                        // and never yielded.
                        if (IsSecondaryResource(result))
                        {
                            // The flag is cleared while the result is held, so it is false if the
                            // caller stops enumerating before it is yielded.
                            result.IsBestResult = false;
                            nonPreferredResourceResult = result;
                        }
                        else
                        {
                            yield return result;
                        }
                    }
                }
            }

            // The held secondary result comes after every other primary result of this group and
            // before any backup result.
            if (nonPreferredResourceResult != null)
            {
                nonPreferredResourceResult.IsBestResult = true;
                yield return nonPreferredResourceResult;
            }

            // Backups are tried only when every primary collection failed or returned nothing,
            // including when there are no primary collections.
            if (!anyPrimaryFarmSucceeded && currentGrouping.BackupFarms != null)
            {
                var result = this.GetBestResult(currentGrouping.BackupFarms, farmQuerier);
                if (result != null)
                {
                    yield return result;
                }
            }
        }

        /// <summary>
        /// Return true if the resource is a Secondary resource. By convention, if the first resource of a farm
        /// has the key word "Secondary", then the farm hosts secondary resources.
        /// </summary>
        private static bool IsSecondaryResource(EnumerationResultEx primaryResult)
        {
            // Only the first resource is checked; a null or empty resource list is never treated
            // as secondary.
            return primaryResult.FarmResources != null &&
                   primaryResult.FarmResources.Any() &&
                   primaryResult.FarmResources.First().HasKeyword(SecondaryResourceKeyword);
        }

        /// <summary>
        /// Returns the highest-ranking result based on this class's ranking criteria.
        /// </summary>
        /// <param name="farmsCollection">The collection of farms which will be enumerated in rank-order to try to get a successful result.</param>
        /// <param name="farmQuerier">The ranking function which returns results from a farm.</param>
        private EnumerationResultEx GetBestResult(FarmsCollection farmsCollection, Func<IProvider, EnumerationResultEx> farmQuerier)
        {
            var orderedSources = farmsCollection.GetOrderedFarms();
            // TakeUntil keeps the first non-failed result, so the farms after it are never
            // queried. If every farm fails, all of them are queried.
            var results = orderedSources.Select(farmQuerier).TakeUntil(result => !result.IsFailed).ToList();

            // With results [bound failure, source error], the source error is chosen. A collection
            // with no farms gives null, which callers skip.
            var bestResult =
                results.FirstOrDefault(result => !result.IsFailed)
                ?? results.FirstOrDefault(result => result.SourceError != null)
                ?? results.FirstOrDefault(result => result.IsBoundFarm)
                ?? results.FirstOrDefault();

            return bestResult;
        }
    }
}
