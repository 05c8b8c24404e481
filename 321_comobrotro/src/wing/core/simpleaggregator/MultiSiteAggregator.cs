namespace com.obrotro.wing.core.simpleaggregator
{
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.ServiceLocator;
    using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;
    using Obrotro.DeliveryServices.WingImpl.Adaptors;
    using com.obrotro.wing.types;
    using com.obrotro.wing.util;
    using PublicAPI.coreapi;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// This is <see cref="IAggregator"/> implementation that is not having a logic to sort out resources received
    /// from "farms". This one is not removing resource duplicates and implements simple aggregation.
    /// </summary>
    public class MultiSiteAggregator : IAggregator
    {
        public const int PrimaryFarmIndex = 0;
        public const int MaximumSupportedResources = 1000000;

        private readonly List<PublicAPI.coreapi.AggregationGrouping> aggregationGroupings; 
           
        public MultiSiteAggregator(List<PublicAPI.coreapi.AggregationGrouping> aggregationGroupings)
        {
            if (aggregationGroupings == null)
            {
                throw new ArgumentNullException("aggregationGroupings");
            }

            this.aggregationGroupings = aggregationGroupings;
            // Primary farms come first and backup farms after, each list deduplicated while
            // keeping its first-seen order. A farm listed as both primary and backup therefore
            // appears twice in Sources, once in each part.
            var primaryFarms = aggregationGroupings.SelectMany(ag => ag.PrimaryFarmCollections.SelectMany(fc => fc.GetOrderedFarms())).DistinctPreservingOrder().ToList();
            var backupFarms = aggregationGroupings.SelectMany(ag => ag.BackupFarms.GetOrderedFarms()).DistinctPreservingOrder().ToList();
            this.Sources = primaryFarms.Concat(backupFarms).ToList();
        }

        /// <summary>
        /// Gets the sources for this provider.
        /// The sources contains the primary farms in the oder specified by the user, followed by backup farms in the order specified by the user.
        /// </summary>
        public List<IProvider> Sources { get; private set; }

        public MultiFarmAuthMode MultiFarmAuthenticationMode { get; set; }
        
        /// <summary>
        /// Gets a specification for the asynchronous (as opposed to parallel) source enumeration:
        /// whether any async enumeration is being done at all, the timeouts, the cancellation token, "fail fast" multi-farm behavior etc.
        ///
        /// The async source enumeration is only applicable when the user has requested multi-source enumeration, e.g. when AggregationGroups are specified in the web.config.
        /// </summary>
        public IAsyncSourceEnumerationSettings AsyncSourceEnumeration { get; set; }

        #region IProvider elements

        public QueryResult findResources(Query query, Context env)
        {
            WingTraceHelper.Tracer.WriteVerbose("Synchronous findResources executing the query '{0}'", query);

            Func<IProvider, EnumerationResultEx> farmQuerier = 
                provider => FindResourceSingleFarm(provider, query, env);

            // An auth-URL query needs only one resource, so the result is capped at 1. Every other
            // query is capped at MaximumSupportedResources, which bounds the merged list even
            // though the farm loop itself runs with no limit.
            int maxResources = query.SelectType == Query.QuerySelectType.First ? 1 : MaximumSupportedResources;
            var results = GetFarmsResults(query, farmQuerier);
            var resources = ProcessResources(results, maxResources);

            // The overall status is the highest status across all farms. The appended
            // minimum-supported status is a floor: it keeps Max from throwing on an empty sequence
            // when no farm was enumerated.
            var status = results.Select(res => res.Status)
                .Concat(new[] { QueryStatus.FULL })
                .Max();

            return new QueryResult(resources, status);
        }

        public async Task<QueryResult> findResourcesAsync(Query query, Context env)
        {
            // SingleSite scenario: falling back to the sync logic.
            // Also, we don't support this async logic for the First (single-result) type of query, because in our case it could 
            // (and does by default) return the unauthenticated address, so that would degrade the async performance:
            //  we would have to wait for the full timeout period prior to returning the URL - that would keep the users waiting.
            if (!AsyncSourceEnumeration.IsSupported || query.SelectType == Query.QuerySelectType.First)
            {
                return findResources(query, env);
            }

            WingTraceHelper.Tracer.WriteVerbose("Asynchronous findResourcesAsync executing the query '{0}'", query);

            Func<IProvider, Task<EnumerationResultEx>> farmQuerier =
                async provider => await FindResourceSingleFarmAsync(provider, query, env);

            // The auth-URL branch here can never be taken, because such queries already returned
            // through the sync fallback above. maxResources is therefore always
            // MaximumSupportedResources on this path.
            int maxResources = query.SelectType == Query.QuerySelectType.First ? 1 : MaximumSupportedResources;
            // The token is validated inside this call and throws before any farm is queried. A
            // missing or invalid token therefore fails the whole request instead of becoming a
            // per-farm result.
            var results = await GetFarmsResultsAsync(env, query, farmQuerier);
            var resources = ProcessResources(results, maxResources);

            var status = results.Select(res => res.Status)
                .Concat(new[] { QueryStatus.FULL })
                .Max();

            return new QueryResult(resources, status);
        }

        /// <summary>
        /// This turns per-farm results into one resource list or one exception. Failed farms
        /// contribute no resources, and an exception is thrown only according to the rules below.
        /// Results arrive lazily, so the early return also stops enumeration of any results still
        /// pending.
        /// </summary>
        private static IEnumerable<Resource> ProcessResources(IEnumerable<EnumerationResultEx> resultsToProcess, int maxResourcesCount)
        {
            List<Resource> resources = new List<Resource>();
            var allResults = new List<EnumerationResultEx>();
            foreach (EnumerationResultEx result in resultsToProcess)
            {
                allResults.Add(result);
                if (result.IsFailed)
                {
                    continue;
                }

                resources.AddRange(result.FarmResources);

                // Reaching the cap returns straight away and skips all error handling, so farms
                // that failed earlier are ignored. For example, with a cap of 1 and a first good
                // farm that returns 3 resources, only the first resource is kept.
                if (resources.Count >= maxResourcesCount)
                {
                    return resources.Count == maxResourcesCount
                        ? resources
                        : resources.Take(maxResourcesCount).ToList();
                }
            }

            PerfTimer.record("SimpleAggregator(Complete)");

            // Note that we throw an exception when the request fails on *all* farms.
            // If at least one farm succeeds, we do not expose any error info to the end user.
            var allErrors = allResults.SelectIgnoringNulls(r => r.FatalError).ToList();
            if (allErrors.Any())
            {
                allErrors.ForEach(ex => WingTraceHelper.Tracer.WriteError("Exception encountered while enumerating resources : {0}", ex));
                var allErrorsCasted = allErrors.OfType<AccessTokenInvalidException>();
                // The first token-invalid error decides the outcome. It is rethrown as it is, so
                // the caller can see its exact type.
                var accessException = allErrorsCasted.FirstOrDefault(); //NOTE that this accessException has to be AccessTokenInvalidException. This is okay because there is a requirement that SF needs to know whether Signout is required or not.
                // Such AccessTokenInvalidException occurs when backend farms have different encryption keys generated from Authentication service.
                if (accessException != null)
                {
                    //we want to know whether all farms are throwing the error. 
                    int accessExceptionCount = allErrorsCasted.Count();
                    var allowPartialFarmAuthFailure = false;
                    var featureToggle = ServiceLocation.GetInstanceOrDefault<Obrotro.DeliveryServices.Framework.FeatureToggle.IFeatureToggleState>();
                    if (featureToggle != null)
                    {
                        allowPartialFarmAuthFailure = featureToggle.IsEnabled("Obrotro.StoreFront.Wing.allowPartialFarmAuthFailure");
                    }
                    else
                    {
                        WingTraceHelper.Tracer.WriteInformation("We could not get feature toggle state");
                    }

                    WingTraceHelper.Tracer.WriteVerbose("allowPartialFarmAuthFailure is set to: " + allowPartialFarmAuthFailure);
                    
                    // The count is compared against one fewer than the number of results. For
                    // example, with 3 farms and 2 token failures the exception is thrown even when
                    // partial failure is allowed, and with 3 token failures it is not. When the
                    // toggle is off or cannot be read, any single token failure is thrown.
                    if (accessExceptionCount == (allResults.Count - 1) || !allowPartialFarmAuthFailure)
                    {
                        throw accessException;
                    }
                }

                // A fatal error surfaces only when every farm failed fatally. In that case the
                // first error, in the order the results were received, is rethrown.
                if (allErrors.Count == allResults.Count)
                {
                    throw allErrors[0];
                }
            }

            // Still a successful (at least one) result. No error info.
            if (allResults.Any(x => x.IsBoundFarm))
            {
                var anyError = allResults.SelectIgnoringNulls(r => r.SourceError).FirstOrDefault();

                // The unavailable check comes first, so a set of results that are all both
                // unavailable and failed reports SourceUnavailableException rather than
                // SourceIOException.
                if (allResults.All(x => x.IsUnavailable))
                {
                    throw new SourceUnavailableException("No sources returned a result", anyError);
                }

                if (allResults.All(x => x.IsFailed))
                {
                    throw new SourceIOException("No XML services available.", anyError);
                }
            }

            return resources;
        }

        /// <summary>
        /// Retrieves the list of farm results, wrapped into the convenience classes.
        /// </summary>
        /// <param name="query">
        /// The token-based resource search query.
        /// In particular, the query contains the information on the resources count enumeration limit (see <see cref="Query.SelectType"/>).
        /// </param>
        /// <returns>The list of <see cref="EnumerationResultEx"/>; there is a list item per every enumerated farm. The order of the items in the list is not specified.</returns>
        /// <remarks>Note that the query contains one more important configuration parameter: <see cref="Query.SourceSelectorType"/> - whereby we accomodate the disabled multi-farm results enumeration mode.
        /// Without multi-farm enabled, we only query the farms until we get the first successful result */</remarks>
        private IEnumerable<EnumerationResultEx> GetFarmsResults(Query query, Func<IProvider, EnumerationResultEx> farmQuerier)
        {
            // Single farm if multi-site mode is disabled, otherwise multiple farm enumeration.
            IFarmCursor farmCursor = this.GetFarmCursor(query);
            // Int32.MaxValue means "no limit" here. The actual cap is applied later in
            // ProcessResources.
            int maxResources = query.SelectType == Query.QuerySelectType.First ? 1 : Int32.MaxValue;

            // Get aggregated list of resources from farms.
            int enumeratedResourcesCount = 0;
            var results = new List<EnumerationResultEx>();
            foreach (var result in farmCursor.GetResults(farmQuerier))
            {
                results.Add(result);

                // Break as soon as we know whether the goal is to obtain just a single resource or the full list,
                // and we already have enough resources in the result list.
                int resCountInCurrentFarmRes = result.FarmResources != null ? result.FarmResources.Count : 0;
                enumeratedResourcesCount += resCountInCurrentFarmRes;

                // Reaching the count alone is not enough to stop. Enumeration stops only once some
                // farm has also produced the best result, so a low-priority farm that answers
                // first does not cut off a preferred one.
                if (enumeratedResourcesCount >= maxResources)
                {
                    // Since we know that at least one farm enumerator has returned the "BestResult" index (see BestResult.cs doc),
                    // we could stop the overall enumeration and get the result out quickly.
                    if (results.Exists(res => res.IsBestResult))
                    {
                        break;
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Retrieves the list of farm results, wrapped into the convenience classes.
        /// The async source enumeration is used whereby any "source" may obtain resources in a time-unbound manner.
        /// </summary>
        /// <param name="query">
        /// The token-based resource search query.
        /// The query contains the information on the resources count enumeration limit (see <see cref="Query.SelectType"/>).
        /// </param>
        /// <param name="farmQuerier">The asynchronous "single-farm" query method.</param>
        /// <returns>The list of <see cref="EnumerationResultEx"/>; there is a list item per every enumerated farm. The order of the items in the list is not specified.</returns>
        /// <remarks>
        /// The <paramref name="query"/> contains one more important configuration parameter: <see cref="Query.SourceSelectorType"/> - whereby we accomodate the disabled multi-farm results enumeration mode.
        /// Without multi-farm enabled, we only query the farms until we get the first successful result.
        ///
        /// Note also that we're setting the maximum number of results to an unlimited number in case the multi-farm mode is enabled. Unlike in the async (parallel) sources enumeration mode,
        /// we can afford to obtain the maximum possible number of resources.
        /// </remarks>
        private async Task<IEnumerable<EnumerationResultEx>> GetFarmsResultsAsync(Context env, Query query, Func<IProvider, Task<EnumerationResultEx>> farmQuerier)
        {
            // Ensure that we have it at this point or throw.
            this.AsyncSourceEnumeration.AsyncSourcesTokenVerification.ValidateToken(env.getDefaultAccessToken());
            var farmCursor = this.GetFarmCursorAsync(query);
            int maxResourcesCount = query.SelectType == Query.QuerySelectType.First ? 1 : Int32.MaxValue;

            // Get aggregated list of resources from farms.
            int enumeratedResourcesCount = 0;
            var results = new List<EnumerationResultEx>();
            // All farm results are awaited before this loop starts, so breaking here only limits
            // which results are kept. It does not stop any farm query.
            var farmResults = await farmCursor.GetResults(farmQuerier);
            foreach (var result in farmResults)
            {
                results.Add(result);

                // Break as soon as we know whether the goal is to obtain just a single resource or the full list,
                // and we already have enough resources in the result list.
                var resCountInCurrentFarmRes = result.FarmResources != null ? result.FarmResources.Count : 0;
                enumeratedResourcesCount += resCountInCurrentFarmRes;

                if (enumeratedResourcesCount >= maxResourcesCount)
                {
                    // Since we know that at least one farm enumerator has returned the "BestResult" index (see BestResult.cs doc),
                    // we could stop the overall enumeration and get the result out quickly.
                    if (results.Exists(res => res.IsBestResult))
                    {
                        break;
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// A factory method to obtain the <see cref="IFarmCursor"/> (sync mode) upon the user query.
        /// </summary>
        /// <param name="query">
        /// The query that contains important (as far as the returned implementation is concerned) QuerySelectType parameter:
        /// whether we're looking for considering all results from all farms, or we're looking for the best result only.
        /// </param>
        /// <returns>An implementation of the sources enumeration logic strategy, <see cref="AllFarmCursor"/> or <see cref="BestFarmCursor"/>.</returns>
        private IFarmCursor GetFarmCursor(Query query)
        {
            IFarmCursor farmCursor;
            // Any selector other than QS_ALL, including unknown values, gets the best-farm cursor.
            if (query.SourceSelectorType != Query.QuerySourceSelectorType.All)
            {
                farmCursor = new BestFarmCursor(aggregationGroupings, query.SelectType);
            }
            else // SourceSelect.ALL is default
            {
                farmCursor = new AllFarmCursor(aggregationGroupings);
            }

            return farmCursor;
        }

        /// <summary>
        /// A factory method to obtain the <see cref="IFarmCursorAsync"/> (async mode) upon the user query.
        /// </summary>
        /// <param name="query">
        /// The query that contains important (as far as the returned implementation is concerned) QuerySelectType parameter:
        /// whether we're looking for considering all results from all farms, or we're looking for the best result only.
        /// </param>
        /// <returns>An implementation of the sources enumeration logic strategy, <see cref="AllFarmCursorAsync"/> or <see cref="BestFarmCursorAsync"/>.</returns>
        private IFarmCursorAsync GetFarmCursorAsync(Query query)
        {
            IFarmCursorAsync farmCursor;
            if (query.SourceSelectorType != Query.QuerySourceSelectorType.All)
            {
                // The history: the previous behavior for AllFarmCursorAsync was to wait for the request completion from all backends 
                //  prior to considering whether the top-prioritized backend query has been successful. However with the async logic we could not apply it:
                //  too slow. Instead we yield just a single backend.
                farmCursor = new BestFarmCursorAsync(aggregationGroupings, this.AsyncSourceEnumeration);
            }
            else // SourceSelect.ALL is default
            {
                farmCursor = new AllFarmCursorAsync(aggregationGroupings, this.AsyncSourceEnumeration);
            }

            return farmCursor;
        }

        private static EnumerationResultEx FindResourceSingleFarm(IProvider provider, Query query, Context env)
        {
            QueryResult provResources;
            try
            {
                provResources = provider.findResources(query, env);
                var resList = GetResourcesList(query, provResources);
                var enumRes = EnumerationResultEx.CreateSuccessfulResult(resList, provResources.Status);
                return enumRes;
            }
            catch (SourceIOException ex)
            {
                var errorResult = EnumerationResultEx.CreateSourceErrorResult(ex,  QueryStatus.PARTIAL_TEMPORARY);
                return errorResult;
            }
            catch (Exception ex)
            {
                var errorResult = EnumerationResultEx.CreateFatalErrorResult(ex, QueryStatus.PARTIAL_PERSISTENT);
                return errorResult;
            }
        }

        /// <remarks>
        /// Re. asynchronous "query.filter": that is unfortunately a synchronous method, therefore we're "synchronously" enumerating below
        /// the async-dispatched results.
        /// </remarks>
        private static async Task<EnumerationResultEx> FindResourceSingleFarmAsync(IProvider provider, Query query, Context env)
        {
            QueryResult provResources;
            try
            {
                provResources = await provider.findResourcesAsync(query, env);
                var resList = GetResourcesList(query, provResources);
                var enumRes = EnumerationResultEx.CreateSuccessfulResult(resList, provResources.Status);
                return enumRes;
            }
            catch (SourceIOException ex)
            {
                var errorResult = EnumerationResultEx.CreateSourceErrorResult(ex, QueryStatus.PARTIAL_TEMPORARY);
                return errorResult;
            }
            catch (Exception ex)
            {
                var errorResult = EnumerationResultEx.CreateFatalErrorResult(ex, QueryStatus.PARTIAL_PERSISTENT);
                return errorResult;
            }
        }

        private static List<Resource> GetResourcesList(Query query, QueryResult provResources)
        {
            // A null resource list or an unknown status gives an empty list, so query.filter is
            // never handed null.
            var resources = provResources.Status != QueryStatus.NOT_APPLICABLE && provResources.Resources != null
                ? query.filter(provResources.Resources)
                : new List<Resource>();

            return resources;
        }

        #endregion IProvider elements

        #region IDisposable members

        public void Dispose()
        {
        }

        #endregion IDisposable members
    }

}
