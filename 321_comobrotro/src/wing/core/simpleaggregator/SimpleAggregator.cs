namespace com.obrotro.wing.core.simpleaggregator
{
    using Obrotro.DeliveryServices.WingImpl.Adaptors;
    using com.obrotro.wing.types;
    using com.obrotro.wing.util;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Stores the results of the sources enumeration with regard to one particular farm (source).
    /// </summary>
    public class EnumerationResult
    {
        public EnumerationResult()
        {
            // This starts as an empty list, but the single-farm methods below may leave it as is
            // or replace it with the filter output.
            this.FarmResources = new List<Resource>();
        }

        /// <summary>
        /// Gets or sets the list of Resources enumerated from some farm by an <see cref="IProvider"/>.
        /// </summary>
        /// <remarks>Note that in case the <see cref="Error"/> property is not null, the value of this property (<see cref="FarmResources"/>) will be null.</remarks>
        public List<Resource> FarmResources { get; set; }

        /// <summary>
        /// Gets or sets current status.
        /// </summary>
        public QueryStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the exception classified as either fatal or a <see cref="SourceIOException"/>.
        /// </summary>
        /// <remarks>Note that in case the exception is fatal (not a <see cref="SourceIOException"/>), the <see cref="FarmResources"/> property value will be null.
        /// We don't have to distinguish between the next two conditions (from the perspective of the <see cref="AggregatorBase"/> business logic):
        ///  - we do have the <see cref="FarmResources"/> collection and the QueryStatus = PARTIAL_TEMPORARY;
        ///  - the <see cref="FarmResources"/> is null (and the error is raised instead).</remarks>
        public Exception Error { get; set; }
    }

    public abstract class AggregatorBase : IAggregator
    {
        #region member vars

        public const int PrimaryFarmIndex = 0;

        #endregion

        protected abstract Task<EnumerationResult[]> GetFarmsResourcesAsync(Query query, Context env, int maxCount);
        protected abstract EnumerationResult[] GetFarmsResources(Query query, Context env, int maxCount);

        protected AggregatorBase(List<IProvider> sources)
        {
            if (sources == null)
            {
                throw new ArgumentNullException("sources");
            }

            this.Sources = sources;
        }

        public List<IProvider> Sources { get; private set; }

        public async Task<QueryResult> findResourcesAsync(Query query, Context env)
        {
            var maxCount = query.SelectType == Query.QuerySelectType.First ? 1 : Int32.MaxValue;
            var res = await GetFarmsResourcesAsync(query, env, maxCount);

            // Null entries are dropped here. The sequential aggregator leaves null slots for farms
            // it never reached after breaking early.
            var resultsAsArray = res.Where(res1 => res1 != null).ToArray();
            var allResources = ExtractResources(resultsAsArray, maxCount);

            // Break in case we got all the resources we needed already.
            if (allResources.Count >= maxCount)
            {
                return new QueryResult(allResources);
            }

            SourceIOException lastException = null;
            bool listsErrorHit = true;
            bool allErrorsHit = true;
            bool atLeastOnce = false;
            List<Exception> fatalErrors = new List<Exception>();
            foreach (var result in resultsAsArray)
            {
                if (result.Error == null)
                {
                    listsErrorHit = false;
                    allErrorsHit = false;
                    atLeastOnce = true;
                }
                else
                {
                    if (result.Error is SourceIOException)
                    {
                        if (lastException == null)
                        {
                            lastException = result.Error as SourceIOException;
                        }
                        atLeastOnce = true;
                        // allErrorsHit stays true only while every result so far is a
                        // SourceUnavailableException. Any success, or a plain IO error, clears it.
                        allErrorsHit &= ((result.Error as SourceIOException) is SourceUnavailableException);
                    }
                    else if (result.Error is AccessTokenException)
                    {
                        atLeastOnce = true;
                        fatalErrors.Add(result.Error);
                    }
                    // Catch all fatal errors that are not SourceIOException and could be client
                    // exceptions like InvalidToken
                    else
                    {
                        fatalErrors.Add(result.Error);
                    }
                }
            }//foreach (var result in result)

            PerfTimer.record("SimpleAggregator(Complete)");

            // Fatal errors win over the IO checks. The first fatal error in the order of Sources
            // is rethrown, even when other farms succeeded.
            if (fatalErrors.Count > 0)
            {
                fatalErrors.ForEach(ex => WingTraceHelper.Tracer.WriteError("Exception encountered while enumerating resources : {0}", ex));
                //Since, we don't really know the difference between these errors.
                var accessException = fatalErrors.First();
                throw accessException;
            }

            // atLeastOnce prevents throwing when every result was fatal or there were no results.
            // A farm that failed only fatally never sets it.
            if (allErrorsHit && atLeastOnce)
            {
                throw new SourceUnavailableException("No sources returned a result", lastException);
            }

            if (listsErrorHit && atLeastOnce)
            {
                throw new SourceIOException("No XML services available.", lastException);
            }

            // The seed is -1 cast to QueryStatus, so any real status outranks it only if
            // isHigherPrecedenceThan treats it as lowest. With no results, that seed is the status
            // returned.
            var resultStatus = resultsAsArray.Where(res1 => res1 != null)
                    .Select(res => res.Status).Aggregate(unchecked((QueryStatus)(-1)),
                (status, newStatus) => QueryStatusExtensions.isHigherPrecedenceThan(newStatus, status) ? newStatus : status);

            return new QueryResult(allResources, resultStatus);
        }

        public QueryResult findResources(Query query, Context env)
        {
            var maxCount = query.SelectType == Query.QuerySelectType.First ? 1 : Int32.MaxValue;
            var res = GetFarmsResources(query, env, maxCount);

            var resultsAsArray = res.Where(res1 => res1 != null).ToArray();
            var allResources = ExtractResources(resultsAsArray, maxCount);

            // Break in case we got all the resources we needed already.
            if (allResources.Count >= maxCount)
            {
                return new QueryResult(allResources);
            }

            SourceIOException lastException = null;
            bool listsErrorHit = true;
            bool allErrorsHit = true;
            bool atLeastOnce = false;
            List<Exception> fatalErrors = new List<Exception>();
            foreach (var source in resultsAsArray)
            {
                if (source.Error == null)
                {
                    listsErrorHit = false;
                    allErrorsHit = false;
                    atLeastOnce = true;
                }
                else
                {
                    if (source.Error is SourceIOException)
                    {
                        if (lastException == null)
                        {
                            lastException = source.Error as SourceIOException;
                        }
                        atLeastOnce = true;
                        allErrorsHit &= ((source.Error as SourceIOException) is SourceUnavailableException);
                    }
                    else if (source.Error is AccessTokenException)
                    {
                        atLeastOnce = true;
                        fatalErrors.Add(source.Error);
                    }
                    // Catch all fatal errors that are not SourceIOException and could be client
                    // exceptions like InvalidToken
                    else
                    {
                        fatalErrors.Add(source.Error);
                    }
                }
            }

            PerfTimer.record("SimpleAggregator(Complete)");

            if (fatalErrors.Count > 0)
            {
                fatalErrors.ForEach(ex => WingTraceHelper.Tracer.WriteError("Exception encountered while enumerating resources : {0}", ex));
                //Since, we don't really know the difference between these errors.
                var accessException = fatalErrors.First();
                throw accessException;
            }
            if (allErrorsHit && atLeastOnce)
            {
                throw new SourceUnavailableException("No sources returned a result", lastException);
            }

            if (listsErrorHit && atLeastOnce)
            {
                throw new SourceIOException("No XML services available.", lastException);
            }

            var resultStatus = resultsAsArray.Where(res1 => res1 != null)
                    .Select(res => res.Status).Aggregate(unchecked((QueryStatus)(-1)), (status, newStatus) => QueryStatusExtensions.isHigherPrecedenceThan(newStatus, status) ? newStatus : status);

            return new QueryResult(allResources, resultStatus);
        }

        /// <summary>
        /// The Take is applied after the selection, so a cap of 1 returns only the first resource
        /// of the first successful farm in the order of Sources.
        /// </summary>
        private static List<Resource> ExtractResources(IEnumerable<EnumerationResult> results, int maxResources)
        {
            // Get the resources that we need.
            return results
                .Where(res => res.Error == null && res.Status != QueryStatus.NOT_APPLICABLE && res.FarmResources != null)
                .SelectMany(res => res.FarmResources)
                .Take(maxResources)
                .ToList();
        }

        /// <summary>
        /// Enumerates the Resources from the supplied provider and wraps them into an <see cref="EnumerationResult"/>.
        /// </summary>
        /// <param name="provider">Resources provider to query with the <paramref name="query"/> and <paramref name="env"/> supplied.</param>
        /// <param name="query">The token-based resource search query.</param>
        /// <param name="env">An environment property bag.</param>
        /// <returns>An aggregate class containing references to both the resulting list of resources as well as to the exception
        /// in case of the retrieval failure.
        /// </returns>
        protected EnumerationResult findResourceSingleFarm(IProvider provider, Query query, Context env)
        {
            // The status starts as PARTIAL_PERSISTENT, so a non-IO exception keeps that status
            // alongside the recorded error.
            EnumerationResult result = new EnumerationResult() { Status = QueryStatus.PARTIAL_PERSISTENT };
            try
            {
                QueryResult provResources = provider.findResources(query, env);
                result.Status = provResources.Status;
                // When the status is NOT_APPLICABLE, FarmResources keeps its initial empty list and
                // ExtractResources skips it anyway.
                if (provResources.Status != QueryStatus.NOT_APPLICABLE)
                {
                    result.FarmResources = query.filter(provResources.Resources);
                }
            }
            catch (SourceIOException ex)
            {
                result.Error = ex;
                result.Status = QueryStatus.PARTIAL_TEMPORARY;
            }
            catch (Exception ex)
            {
                result.Error = ex;
            }
            return result;
        }

        /// <summary>
        /// Enumerates the Resources from the supplied provider and wraps them into an <see cref="EnumerationResult"/>.
        /// </summary>
        /// <param name="provider">Resources provider to query with the <paramref name="query"/> and <paramref name="env"/> supplied.</param>
        /// <param name="query">The token-based resource search query.</param>
        /// <param name="env">An environment property bag.</param>
        /// <returns>An aggregate class containing references to both the resulting list of resources as well as to the exception
        /// in case of the retrieval failure.
        /// </returns>
        protected async Task<EnumerationResult> findResourceSingleFarmAsync(IProvider provider, Query query, Context env)
        {
            EnumerationResult result = new EnumerationResult() { Status = QueryStatus.PARTIAL_PERSISTENT };
            try
            {
                var provResources = await provider.findResourcesAsync(query, env);
                result.Status = provResources.Status;
                if (provResources.Status != QueryStatus.NOT_APPLICABLE)
                {
                    result.FarmResources = query.filter(provResources.Resources);
                }
            }
            catch (SourceIOException ex)
            {
                result.Error = ex;
                result.Status = QueryStatus.PARTIAL_TEMPORARY;
            }
            catch (Exception ex)
            {
                result.Error = ex;
            }
            return result;
        }

        public void Dispose()
        {
        }

        public MultiFarmAuthMode MultiFarmAuthenticationMode { get; set; }
    }

    public class SimpleAggregator : AggregatorBase
    {
        public SimpleAggregator(List<IProvider> sources)
            : base(sources)
        {
        }

        protected override async Task<EnumerationResult[]> GetFarmsResourcesAsync(Query query, Context env, int maxResults)
        {
            // Slots after an early break stay null, and the base class removes them.
            EnumerationResult[] results = new EnumerationResult[Sources.Count];
            int resultsCount = 0;
            int index = 0;
            foreach (var provider in Sources)
            {
                var res = await findResourceSingleFarmAsync(provider, query, env);
                results[index++] = res;

                // A farm that failed still has an empty list, so it adds zero to the count.
                if (res.FarmResources != null)
                {
                    resultsCount += res.FarmResources.Count;
                    if (resultsCount >= maxResults)
                    {
                        // Farms are queried strictly in Sources order, so a break skips every farm
                        // after this one.
                        break;
                    }
                }
            }
            return results;
        }

        protected override EnumerationResult[] GetFarmsResources(Query query, Context env, int maxResults)
        {
            EnumerationResult[] results = new EnumerationResult[Sources.Count];
            int resultsCount = 0;
            int index = 0;
            foreach (var provider in Sources)
            {
                var res = findResourceSingleFarm(provider, query, env);
                results[index++] = res;

                if (res.FarmResources != null)
                {
                    resultsCount += res.FarmResources.Count;
                    if (resultsCount >= maxResults)
                    {
                        break;
                    }
                }
            }
            return results;
        }
    }

    public class SimpleAggregatorFactory : IAggregatorFactory
    {
        public IAggregator CreateAggregator(com.obrotro.wing.StaticEnvironmentAdaptor staticEnv, IEnumerable<IProvider> sources, com.obrotro.wing.config.Configuration configuration, Dictionary<string, object> parameters)
        {
            var globalConfig = configuration.GlobalConfig;

            var aggregator = new SimpleAggregator(sources.ToList()) {
                MultiFarmAuthenticationMode = globalConfig.MultiFarmAuthenticationMode
            };
            return aggregator;
        }
    }

    public class SimpleParallelAggregator : AggregatorBase
    {
        protected delegate EnumerationResult Perform(IProvider provider, Query query, Context env);
        protected delegate Task<EnumerationResult> PerformAsync(IProvider provider, Query query, Context env);

        public SimpleParallelAggregator(List<IProvider> sources)
            : base(sources)
        {
        }

        protected override async Task<EnumerationResult[]> GetFarmsResourcesAsync(Query query, Context env, int maxResources)
        {
            // Optimized path in case we have only one provider
            if (Sources.Count == 1)
            {
                var singleResult = await findResourceSingleFarmAsync(Sources[0], query, env);
                return new EnumerationResult[1] { singleResult };
            }

            // Run each provider in parallel.
            var farmResults = new IAsyncResult[this.Sources.Count];
            var farmDelegate = new PerformAsync(findResourceSingleFarmAsync);

            int idx = 0;
            foreach (var provider in this.Sources)
            {
                // Delegate BeginInvoke is supported on .NET Framework only. All farms start before
                // any is awaited, so the total time is set by the slowest farm.
                farmResults[idx++] = farmDelegate.BeginInvoke(provider, query, env, null, null);
            }

            // Wait for all the results to complete.
            EnumerationResult[] results = new EnumerationResult[this.Sources.Count];
            idx = 0;
            foreach (var farmResult in farmResults)
            {
                // EndInvoke returns the task, and awaiting it in Sources order keeps results
                // aligned with Sources. maxResources is not used, so no early stop happens here.
                var resSingleFarm = await farmDelegate.EndInvoke(farmResult);
                results[idx++] = resSingleFarm;
            }

            return results;
        }

        protected override EnumerationResult[] GetFarmsResources(Query query, Context env, int maxCount)
        {
            // Optimized path in case we have only one provider
            if (this.Sources.Count == 1)
            {
                var singleResult = findResourceSingleFarm(Sources[0], query, env);
                return new EnumerationResult[1] { singleResult };
            }

            // Run each provider in parallel.
            var farmResults = new IAsyncResult[Sources.Count];
            var farmDelegate = new Perform(findResourceSingleFarm);
            int idx = 0;
            foreach (var farm in this.Sources)
            {
                farmResults[idx++] = farmDelegate.BeginInvoke(farm, query, env, null, null);
            }

            // Wait for all the results to complete.
            EnumerationResult[] results = new EnumerationResult[this.Sources.Count];
            idx = 0;
            foreach (var farmResult in farmResults)
            {
                // EndInvoke blocks until that farm finishes, and any exception left uncaught
                // inside the farm call would surface here.
                results[idx++] = farmDelegate.EndInvoke(farmResult);
            }

            return results;
        }
    }

    public class SimpleParallelAggregatorFactory : IAggregatorFactory
    {
        public IAggregator CreateAggregator(com.obrotro.wing.StaticEnvironmentAdaptor staticEnv, IEnumerable<IProvider> sources, com.obrotro.wing.config.Configuration configuration, Dictionary<string, object> parameters)
        {
            var globalConfig = configuration.GlobalConfig;

            var aggregator = new SimpleParallelAggregator(sources.ToList()) {
                MultiFarmAuthenticationMode =  globalConfig.MultiFarmAuthenticationMode
            };
            return aggregator;
        }
    }
}
