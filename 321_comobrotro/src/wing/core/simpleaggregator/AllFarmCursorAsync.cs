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
    /// AllFarmCursorAsync enumerates all farms returns a result for each of them.
    ///
    /// 1. Enables asynchronous resource fetch through Tasks.
    /// 2. Returns results of all farms without doing a best-farm lookup for resources.
    /// 3. Ability to throttle maximum resource fetches to a certain number.
    /// </summary>
    public class AllFarmCursorAsync : IFarmCursorAsync
    {
        private readonly SemaphoreSlim semaphoreSlim;
        private readonly List<IProvider> sources;

        /// <summary>
        /// Initialize AllFarmCursorAsync.
        ///
        /// Stores the collection of provider sources which need to be enumerated.
        /// Initializes the semaphore.
        /// </summary>
        /// <param name="aggregationGroupings">
        /// The eligible farms in the farm aggregation groups along with the backup farms to be able to enumerate.
        /// </param>
        /// <param name="asyncSourceEnumeration">A settings bag describing the async resource enumeration settings like concurrency to be applied.</param>
        public AllFarmCursorAsync(IEnumerable<AggregationGrouping> aggregationGroupings, IAsyncSourceEnumerationSettings asyncSourceEnumeration)
        {
            // A limit of zero or less leaves the semaphore null, so queries run without a limit.
            if (asyncSourceEnumeration.MaximumConcurrentEnumerations > 0)
            {
                this.semaphoreSlim = new SemaphoreSlim(asyncSourceEnumeration.MaximumConcurrentEnumerations);
            }

            if (aggregationGroupings == null)
            {
                throw new System.ArgumentNullException("aggregationGroupings");
            }

            // Collect all primary sources which need to be enumerated.
            var primarySources =
                aggregationGroupings.SelectMany(ag => ag.PrimaryFarmCollections.SelectMany(GetFarms))
                    .DistinctPreservingOrder().ToList();

            // Collect all backup sources which need to be enumerated.
            var backupSources =
                   aggregationGroupings.SelectMany(efs => GetFarms(efs.BackupFarms))
                    .DistinctPreservingOrder().ToList();

            // Collect all sources which will need to be enumerated into a list.
            this.sources = primarySources.Concat(backupSources).ToList();
        }

        protected static IEnumerable<IProvider> GetFarms(FarmsCollection farmsCollection)
        {
            // A group with no backup collection contributes no farms.
            if (farmsCollection == null)
            {
                return Enumerable.Empty<IProvider>();
            }

            return farmsCollection.GetOrderedFarms();
        }

        /// <summary>
        /// Returns the enumeration results from all the eligible providers.
        /// </summary>
        /// <param name="farmQuerier">The ranking function which returns results from a provider.</param>
        /// <returns>A list of the enumeration results of the corresponding providers.</returns>
        public async Task<List<EnumerationResultEx>> GetResults(Func<IProvider, Task<EnumerationResultEx>> farmQuerier)
        {
            // One task per provider; all of them start as WhenAll enumerates, and the semaphore
            // limits how many can query at once.
            var tasks = this.sources.Select(src => this.GetResultAsync(src, farmQuerier));

            // Results keep the order of sources. If any query throws, the await rethrows and the
            // other results are lost.
            var results = await Task.WhenAll(tasks);

            return results.ToList();
        }

        /// <summary>
        /// Returns the result of querying the given provider.
        /// Throttle the task if the semaphore is setup.
        /// </summary>
        /// <param name="source">The provider to query.</param>
        /// <param name="farmQuerier">The ranking function which returns results from a farm.</param>
        private async Task<EnumerationResultEx> GetResultAsync(IProvider source, Func<IProvider, Task<EnumerationResultEx>> farmQuerier)
        {
            try
            {
                // Waiting inside the try means that if WaitAsync throws, finally still calls
                // Release without a slot being held.
                if (this.semaphoreSlim != null)
                {
                    await this.semaphoreSlim.WaitAsync();
                }

                var result = await farmQuerier(source);

                return result;
            }
            finally 
            {
                if (this.semaphoreSlim != null)
                {
                    // Each query frees its slot when it finishes, even if it throws, so later
                    // queries can start.
                    this.semaphoreSlim.Release();
                }
            }
        }
    }
}
