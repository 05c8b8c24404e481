using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.CoreUtilities;
using com.obrotro.wing.core;
using PublicAPI.coreapi;

namespace com.obrotro.wing.core.simpleaggregator
{
    /// <summary>
    /// BestFarmCursorAsync enumerates and returns results from farms within an aggregation group.
    ///
    /// The BestFarmCursorAsync class does the following below which differs from the BestFarmCursor class.
    /// 1. Enables asynchronous resource fetch through Tasks.
    /// 2. Allows throttle of maximum resource fetches to a certain number.
    ///
    /// The order the farms are enumerated in is as follows:
    /// 1) Eligible farms within the farm aggregation groups.
    /// 2) Backup farms.
    /// </summary>
    public class BestFarmCursorAsync : IFarmCursorAsync
    {
        private readonly SemaphoreSlim semaphoreSlim;
        private readonly List<AggregationGrouping> aggregationGroupings;

        /// <summary>
        /// Initialize BestFarmCursorAsync with a list of aggregation groupings which need to be resolved into a best-farm lookup.
        /// </summary>
        /// <param name="aggregationGroupings">The eligible farms in the farm aggregation groups.</param>
        /// <param name="asyncSourceEnumeration">A settings bag describing the async resource enumeration settings like concurrency to be applied.</param>
        public BestFarmCursorAsync(List<AggregationGrouping> aggregationGroupings, IAsyncSourceEnumerationSettings asyncSourceEnumeration)
        {
            if (aggregationGroupings == null)
            {
                throw new System.ArgumentNullException("aggregationGroupings");
            }

            // A limit of zero or less means no throttling.
            if (asyncSourceEnumeration.MaximumConcurrentEnumerations > 0)
            {
                this.semaphoreSlim = new SemaphoreSlim(asyncSourceEnumeration.MaximumConcurrentEnumerations);
            }

            this.aggregationGroupings = aggregationGroupings;
        }

        /// <summary>
        /// Returns the IEnumerable of EnumerationResultEx which is the series of tasks that need to be completed to aggregate AggregationGroupings.
        /// </summary>
        /// <param name="farmQuerier">The ranking function which returns results from a provider.</param>
        /// <returns>The task which bears the result once it completes.</returns>
        public async Task<List<EnumerationResultEx>> GetResults(Func<IProvider, Task<EnumerationResultEx>> farmQuerier)
        {
            // Groups run concurrently. SelectMany then keeps group order, so the output does not
            // depend on which group finishes first.
            var farmTasks = this.aggregationGroupings.Select(ag => this.GetGroupingResults(ag, farmQuerier));
            var aggregationGroupResults = await Task.WhenAll(farmTasks);

            return aggregationGroupResults.SelectMany(aggregationGroupResult => aggregationGroupResult).ToList();
        }

        /// <summary>
        /// Represents the tasks which will need to be completed to aggregate a given AggregationGrouping.
        /// Gets all resources from the collection of primary farms.
        /// Falls back on backup farms if no primary farm succeeds and none failed with a fatal error.
        /// </summary>
        /// <param name="currentGrouping">The current farm aggregation group.</param>
        /// <param name="farmQuerier">Function to retrieve the results of querying a provider.</param>
        /// <returns>An IEnumerable object of EnumerationResultEx</returns>
        private async Task<IEnumerable<EnumerationResultEx>> GetGroupingResults(AggregationGrouping currentGrouping, Func<IProvider, Task<EnumerationResultEx>> farmQuerier)
        {
            var results = new List<EnumerationResultEx>();
            var failedResults = new List<EnumerationResultEx>();

            var farmTasks = currentGrouping.PrimaryFarmCollections.Select(frmCol => this.GetBestResultAsync(frmCol, farmQuerier));
            // Each primary collection is one task, so one group can hold several semaphore slots
            // at once.
            var allTaskResults = await Task.WhenAll(farmTasks);

            // This reads IsFailed on every task result, so a collection with no farms (null best
            // result) throws here.
            results.AddRange(allTaskResults.Where(res => !res.IsFailed));
            failedResults.AddRange(allTaskResults.Where(res => res.IsFailed));

            // Case when all the primary farm composing this aggregation group failed.
            if (!results.Any())
            {
                // If none of the farms failed with a fatal error,
                // then we try to enumerate the backup farm.
                if (failedResults.All(fail => fail.FatalError == null) && currentGrouping.BackupFarms != null)
                {
                    var backupFarmTask = await this.GetBestResultAsync(currentGrouping.BackupFarms, farmQuerier);
                    if (backupFarmTask != null)
                    {
                        results.Add(backupFarmTask);
                    }
                }
            }

            // Failures come after successes and after the backup result. Unlike BestFarmCursor,
            // primary and failed results are never reordered by the secondary keyword.
            results.AddRange(failedResults);
            return results;
        }

        /// <summary>
        /// Returns the highest-ranking result based on this class's ranking criteria.
        /// Throttle the task if the semaphore is setup.
        /// </summary>
        /// <param name="farmsCollection">The collection of farms which will be enumerated in rank-order to try to get a successful result.</param>
        /// <param name="farmQuerier">The ranking function which returns results from a farm.</param>
        private async Task<EnumerationResultEx> GetBestResultAsync(FarmsCollection farmsCollection, Func<IProvider, Task<EnumerationResultEx>> farmQuerier)
        {
            var orderedFarms = farmsCollection.GetOrderedFarms();
            var results = new List<EnumerationResultEx>();

            try 
            {
                if (this.semaphoreSlim != null)
                {
                    // One slot is held while the whole collection is tried in turn, so the limit
                    // counts collections rather than single farm queries.
                    await this.semaphoreSlim.WaitAsync();
                }
                
                foreach (var farm in orderedFarms)
                {
                    var result = await farmQuerier(farm);
                    results.Add(result);

                    if (!result.IsFailed)
                    {
                        // Stop at the first success; lower-ranked farms are not queried.
                        break;
                    }
                }
            }
            finally
            {
                if (this.semaphoreSlim != null)
                {
                    this.semaphoreSlim.Release();
                }
            }

            // Same ranking as BestFarmCursor: the first success, else the first source error, else
            // the first bound farm, else the first result, else null.
            var bestResult =
                   results.FirstOrDefault(result => !result.IsFailed)
                ?? results.FirstOrDefault(result => result.SourceError != null)
                ?? results.FirstOrDefault(result => result.IsBoundFarm)
                ?? results.FirstOrDefault();

            return bestResult;
        }
    }
}
