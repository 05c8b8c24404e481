using com.obrotro.wing;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.PerformanceCounters;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using InternalAPI.MPSSourceApi;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    ///<summary>
    /// Utility methods for discovering resources.
    ///</summary>
    public static class ResourceUtilities
    {
        /// <summary>
        /// The tracer used for diagnostics.
        /// </summary>
        private static readonly Tracer Tracer = WingTraceHelper.Tracer;

        /// <summary>
        /// The resource types to ignore.
        /// </summary>
        private static readonly string[] ignoredResourceTypes = new[]
        {
            "Obrotro.MPS.Session",
            "Obrotro.MPS.CurrentSessions", "Obrotro.Folder"
        };

        /// <summary>
        /// The PerformanceCounter object for FindAllResourcesCounter.
        /// </summary>
        private static readonly FindAllResourcesCounter FindAllResourcesCounter = new FindAllResourcesCounter();

        /// <summary>
        /// The PerformanceCounter object for FindResourceByIdCounter.
        /// </summary>
        private static readonly FindResourceByIdCounter FindResourceByIdCounter = new FindResourceByIdCounter();

        /// <summary>
        /// Finds all resources.
        /// </summary>
        /// <returns>A ResourcesEnumerationResult wrapping a Wing QueryResult.</returns>
        public static async Task<ResourcesEnumerationResult> FindResourcesAsync(IRequestWrapper request)
        {
            using (FindAllResourcesCounter.GetOperationTimer())
            {
                Query query = CreateFindResourcesQuery();

                var results = await EnumerateWingResourcesAsync(request, query).ConfigureAwait(false);
                return CreateResourcesEnumerationResult(results);
            }
        }

        private static Query CreateFindResourcesQuery()
        {     
            // When retrieving the resources, make sure they all have a display path to filter out hidden resources.
            var displayPathRule = new QueryRule("Obrotro.DisplayPath", QueryOperator.HAS_VALUE_OTHER_THAN, string.Empty);
            var query = new Query(Query.QuerySelectType.All, Query.QuerySourceSelectorType.Best, displayPathRule);
            return query;
        }

        private static ResourcesEnumerationResult CreateResourcesEnumerationResult(QueryResult results)
        {
            var wrappedResults = WrapResources(results.Resources);
            return new ResourcesEnumerationResult
            {
                Resources = new Collection<ResourceWrapper>(wrappedResults),
                EnumerationType = ToEnumerationType(results.Status)
            };
        }

        ///<summary>
        /// Wraps the result of a search and selectively aggregates the resources.
        ///</summary>
        public static List<ResourceWrapper> WrapResources(List<Resource> resources)
        {
            var allResources = resources.GroupBy(r => new AggregatedResourceIdCompare<string>(r.GetAggregationId())).ToList();

            // First deal with the non-aggregated resources.
            var nonAggregatedResources =
                allResources.Where(g => string.IsNullOrEmpty(g.Key.AggregationId))
                    .SelectMany(g => g)
                    .GroupBy(r => r.GetId())
                    .Select(g => new ResourceWrapper(g.First()))
                    .ToList();

            // Now the aggregated resources.
            var aggregatedResources = allResources.Where(g => !string.IsNullOrEmpty(g.Key.AggregationId))
                .Select(g => new ResourceWrapper(g.ToList()))
                .ToList();

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("Enumerated {0} resources as {1} aggregated and {2} non-aggregated resources",
                    resources.Count, aggregatedResources.Count, nonAggregatedResources.Count);
            }

            return nonAggregatedResources.Concat(aggregatedResources).ToList();
        }

        ///<summary>
        /// Given a resource guid, finds the resources.
        ///</summary>
        ///<param name="request">Resource request.</param>
        ///<param name="id">Resource id.</param>
        ///<param name="prioritiseFarmsWithSessions">True if farm sessions should be considered.</param>
        ///<returns>The resource matching the supplied id.</returns>
        public static ResourceWrapper FindResourceById(IRequestWrapper request, string id, bool prioritiseFarmsWithSessions = false)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            AggregatedResourceId aggregatedResourceId = AggregatedResourceId.TryParse(id);
            bool isAggregatedResource = aggregatedResourceId != null;
            QueryResult queryResult = null;
            bool enumeratedBestFarm = false;

            if (isAggregatedResource && prioritiseFarmsWithSessions)
            {
                var farmNames = MultiSiteUtilities.FindAggregatedFarmsWithActiveSessions(request, aggregatedResourceId.AggregationGroupName);
                if (farmNames.Any())
                {
                    var query = BuildFirstAggregatedResourceIdQueryAllFarms(id, aggregatedResourceId.AggregationGroupName);
                    query.Rules.Add(new QueryRule("Obrotro.NameOfSource", QueryOperator.HAS_VALUE, farmNames.ToArray()));

                    using (FindResourceByIdCounter.GetOperationTimer())
                    {
                        queryResult = EnumerateWingResources(request, query);
                        enumeratedBestFarm = queryResult.Resources.Count > 0;
                    }
                }
            }

            if (!enumeratedBestFarm)
            {
                var query = isAggregatedResource ? BuildFirstAggregatedResourceIdQueryBestFarms(id, aggregatedResourceId.AggregationGroupName) : BuildResourceIdQuery(id);

                using (FindResourceByIdCounter.GetOperationTimer())
                {
                    queryResult = EnumerateWingResources(request, query);
                }
            }

            var resources = queryResult.Resources;
            if (resources.Count == 0)
            {
                return null;
            }

            if (!isAggregatedResource)
            {
                if (resources.Count > 1)
                {
                    ResourcesLogger.LogMultipleResourcesForId(id);
                }

                var resource = resources.First();
                if (!string.IsNullOrEmpty(resource.GetAggregationId()))
                {
                    Tracer.WriteWarning("Single resource id '{0}' used to find aggregated resource, do not return", id);
                    return null;
                }

                return new ResourceWrapper(resource);
            }

            return new ResourceWrapper(resources);
        }

        ///<summary>
        /// Given a resource id, lazily enumerates all resources matching the supplied id.
        ///</summary>
        ///<param name="request">Resource request.</param>
        ///<param name="id">Resource id.</param>
        ///<param name="prioritiseFarmsWithSessions">True if farm sessions should be considered.</param>
        ///<returns>An enumeration of resources matching the supplied id.</returns>
        public static IEnumerable<ResourceWrapper> GetAllResourcesForIdLazy(IRequestWrapper request, string id, bool prioritiseFarmsWithSessions)
        {
            AggregatedResourceId aggregatedResourceId;
            if (!AggregatedResourceId.TryParse(id, out aggregatedResourceId))
            {
                return GetUnaggregatedResources(request, id);
            }

            return GetAllAggregatedResourcesForIdLazy(request, id, aggregatedResourceId, prioritiseFarmsWithSessions);
        }

        ///<summary>
        /// Given an aggregated resource id, lazily enumerates all aggregated resources matching the supplied id.
        ///</summary>
        ///<param name="request">Resource request.</param>
        ///<param name="id">Resource id.</param>
        ///<param name="aggregatedResourceId">Aggregated resource id.</param>
        ///<param name="prioritiseFarmsWithSessions">True if farm sessions should be considered.</param>
        ///<returns>An enumeration of resources matching the supplied id.</returns>
        private static IEnumerable<ResourceWrapper> GetAllAggregatedResourcesForIdLazy(IRequestWrapper request, string id, AggregatedResourceId aggregatedResourceId, bool prioritiseFarmsWithSessions)
        {
            // Track farms which need not be queried again for details.
            var alreadyHandledFarms = new HashSet<string>();

            // Items needed to continue querying.
            var aggregationGroup = aggregatedResourceId.AggregationGroupName;
            var allFarms = request.GetAggregationFarmNames(aggregationGroup);
            var primaryFarms = request.GetAggregationPrimaryFarmNames(aggregationGroup);

            // Items needed to layer in caching.
            var cachedFarmSessions = new Dictionary<string, Resource[]>();
            Func<string, Resource[]> getFarmSessions = farm =>
            {
                Resource[] sessions;
                if (!cachedFarmSessions.TryGetValue(farm, out sessions))
                {
                    sessions = prioritiseFarmsWithSessions
                        ? MultiSiteUtilities.GetSessionsForAggregatedFarm(request, aggregationGroup, farm).ToArray()
                        : new Resource[]{};
                    cachedFarmSessions[farm] = sessions;
                }

                return sessions;
            };

            var cachedFarmResources = new Dictionary<string, ResourceWrapper>();
            Func<string, ResourceWrapper> getFarmResource = farm =>
            {
                ResourceWrapper resourceWrapper;
                if (!cachedFarmResources.TryGetValue(farm, out resourceWrapper))
                {
                    resourceWrapper = FindAggregatedResourceForIdAndFarm(request, id, aggregatedResourceId, farm);
                    cachedFarmResources[farm] = resourceWrapper;
                }

                return resourceWrapper;
            };

            // First process any primary farms using sessions.
            var primaryResources =
                GetFarmsResourcesHandlingAppAffinity(primaryFarms, getFarmSessions, getFarmResource,
                    alreadyHandledFarms);
            foreach (var resource in primaryResources)
            {
                yield return resource;
            }

            // Now process all the remaining items.
            var otherResources =
                GetFarmsResourcesIgnoringAppAffinity(allFarms, getFarmResource, alreadyHandledFarms);
            foreach (var resource in otherResources)
            {
                yield return resource;
            }
        }

        /// <summary>
        /// Given a resource id, find all resources matching the supplied id.
        /// </summary>
        /// <param name="request">Resource request.</param>
        /// <param name="id">Resource id.</param>
        /// <returns>List of resources matching the supplied id.</returns>
        public static async Task<Tuple<IList<ResourceWrapper>, bool>> GetAllResourcesForIdAsync(IRequestWrapper request, string id)
        {
            try
            {
                AggregatedResourceId aggregatedResourceId;
                return !AggregatedResourceId.TryParse(id, out aggregatedResourceId)
                    ? new Tuple<IList<ResourceWrapper>, bool>(GetUnaggregatedResources(request, id).ToList(), false)
                    : new Tuple<IList<ResourceWrapper>, bool>(
                        await GetAllAggregatedResourcesForIdAsync(request, id, aggregatedResourceId)
                            .ConfigureAwait(false), false);
            }
            catch (FarmUnavailableException)
            {
                return new Tuple<IList<ResourceWrapper>, bool>(new List<ResourceWrapper>(), true);
            }
        }

        /// <summary>
        /// Given an aggregated resource id, find all aggregated resources matching the supplied id.
        /// </summary>
        /// <param name="request">Resource request.</param>
        /// <param name="id">Resource id.</param>
        /// <param name="aggregatedResourceId">Aggregated resource id.</param>
        /// <returns>List of aggregated resources matching the supplied id.</returns>
        private static async Task<IList<ResourceWrapper>> GetAllAggregatedResourcesForIdAsync(IRequestWrapper request, string id, AggregatedResourceId aggregatedResourceId)
        {
            // First process any primary farms.
            var aggregationGroup = aggregatedResourceId.AggregationGroupName;
            var allPrimaryFarms = request.GetAggregationPrimaryFarmNames(aggregationGroup);

            var primaryResources = await GetIndividualResourcesAsync(request, id, allPrimaryFarms).ConfigureAwait(false);
            if (primaryResources.Any())
            {
                return primaryResources;
            }

            // Now process all the remaining items.
            var allFarms = request.GetAggregationFarmNames(aggregationGroup);
            var otherFarms = allFarms.Except(allPrimaryFarms).ToList();

            var results = await GetIndividualResourcesAsync(request, id, otherFarms).ConfigureAwait(false);
            if (results.Any())
            {
                return results;
            }

            return new List<ResourceWrapper>();
        }

        /// <summary>
        /// Given an list of farm names and a resource, get the resource from each farm, aggregating as required.
        /// </summary>
        /// <param name="request">Resource request.</param>
        /// <param name="id">Resource id.</param>
        /// <param name="farmNames">Farm names to include.</param>
        /// <returns>List of aggregated resources matching the supplied itme from the named resource.</returns>
        private static async Task<List<ResourceWrapper>> GetIndividualResourcesAsync(IRequestWrapper request, string id, IList<string> farmNames)
        {
            var queryRule = new QueryRule("Obrotro.AggregationId", QueryOperator.HAS_VALUE, id);
            var emptyRule = new QueryRule("Obrotro.DisplayPath", QueryOperator.HAS_VALUE_OTHER_THAN, string.Empty);
            var sourceRule = new QueryRule("Obrotro.NameOfSource", QueryOperator.HAS_VALUE, farmNames.ToArray());
            var queryAll = new Query(Query.QuerySelectType.All, Query.QuerySourceSelectorType.All, queryRule, emptyRule, sourceRule);

            QueryResult qr;
            using (FindResourceByIdCounter.GetOperationTimer())
            {
                qr = await EnumerateWingResourcesAsync(request, queryAll).ConfigureAwait(false);
            }

            return qr.Resources.IsNullOrEmpty()  ? new List<ResourceWrapper>() : qr.Resources.Select(r => new ResourceWrapper(new List<Resource>{r})).ToList();
        }

        private static IEnumerable<ResourceWrapper> GetFarmsResourcesHandlingAppAffinity(IList<string> farms, Func<string, Resource[]> getFarmSessions, Func<string, ResourceWrapper> getFarmResource, HashSet<string> alreadyHandledFarms)
        {
            // Track delayed primary items.
            var primaryAppsWithSessions = new List<ResourceWrapper>();

            // Track secondary items.
            var secondaryAppsWithSessions = new List<ResourceWrapper>();
            foreach (var farm in farms.Where(farm => !alreadyHandledFarms.Contains(farm)))
            {
                var sessions = getFarmSessions(farm);
                if (sessions.Any())
                {
                    // We should only really need to check the relevance of sessions but add the resource to the list just in case.
                    var resource = getFarmResource(farm);

                    // Handle seamless viewing and explicit workspace control.
                    if (IsDefiniteReconnectableSession(resource, sessions))
                    {
                        alreadyHandledFarms.Add(farm);
                        Tracer.WriteVerbose("Definite session to reconnect from farm {0}", farm);
                        yield return resource;
                    }

                    // A bad icon is better than no icon at all.
                    else if (IsPossibleReconnectableSession(resource, sessions))
                    {
                        Tracer.WriteVerbose("Possible session to reconnect from farm {0}", farm);
                        alreadyHandledFarms.Add(farm);
                        (IsSecondaryResource(resource) ? secondaryAppsWithSessions : primaryAppsWithSessions).Add(resource);
                    }
                }
            }

            // Return primary resources with sessions.
            foreach (var primaryResource in primaryAppsWithSessions)
            {
                yield return primaryResource;
            }

            // Track option secondary items where no session is found.
            var secondaryAppsNoSession = new List<ResourceWrapper>();
            foreach (var farm in farms.Where(farm => !alreadyHandledFarms.Contains(farm)))
            {
                alreadyHandledFarms.Add(farm);

                Tracer.WriteVerbose("GetFarmsResourcesHandlingAppAffinity : contacting farm {0} for launchable resources.", farm);
                var resource = getFarmResource(farm);
                if (resource != null)
                {
                    Tracer.WriteVerbose("No session to reconnect from farm {0}", farm);
                    if (IsSecondaryResource(resource))
                    {
                        secondaryAppsNoSession.Add(resource);
                    }
                    else
                    {
                        yield return resource;
                    }
                }
            }

            // Return secondary resources with and without sessions.
            foreach (var secondaryResource in secondaryAppsWithSessions.Concat(secondaryAppsNoSession))
            {
                yield return secondaryResource;
            }
        }

        private static bool IsPossibleReconnectableSession(ResourceWrapper resource, Resource[] sessions)
        {
            // Are these passed resources?
            if ((resource == null) || (sessions.IsNullOrEmpty()))
            {
                return false;
            }

            return resource.Resources.Any(r => sessions.Any(s => IsPossibleReconnectableAggSession(r, s)));
        }

        private static bool IsPossibleReconnectableAggSession(Resource resource, Resource session)
        {
            // Check whether applications and desktops don't match. This probably doesn't do much.
            bool resourceIsDesktop = resource.GetAppIsDesktop();
            bool sessionIsDesktop = session.GetAppIsDesktop();
            if (resourceIsDesktop != sessionIsDesktop)
            {
                return false;
            }

            // If we're not dealing with a desktop it is a match.
            if (!resourceIsDesktop)
            {
                return true;
            }

            // Check the aggregation ids.
            var aggregationId = resource.GetAggregationId();
            return !String.IsNullOrEmpty(aggregationId) &&
                   (aggregationId == session.GetInitialAppResourceId());
        }

        private static bool IsDefiniteReconnectableSession(ResourceWrapper resource, Resource[] sessions)
        {
            // Are there any passed sessions?
            if ((resource == null) || (sessions.IsNullOrEmpty()))
            {
                return false;
            }

            return resource.Resources.Any(r => sessions.Any(s => IsDefiniteReconnectableAggSession(r, s)));
        }

        private static bool IsDefiniteReconnectableAggSession(Resource resource, Resource session)
        {
            // Check whether applications and desktops don't match. This probably doesn't do much.
            bool resourceIsDesktop = resource.GetAppIsDesktop();
            bool sessionIsDesktop = session.GetAppIsDesktop();
            if (resourceIsDesktop != sessionIsDesktop)
            {
                return false;
            }

            // Check the aggregation ids.
            var aggregationId = resource.GetAggregationId();
            return !String.IsNullOrEmpty(aggregationId) &&
                   (aggregationId == session.GetInitialAppResourceId());
        }

        private static IEnumerable<ResourceWrapper> GetFarmsResourcesIgnoringAppAffinity(IEnumerable<string> farms, Func<string, ResourceWrapper> getFarmResource, HashSet<string> alreadyHandledFarms)
        {
            foreach (var farm in farms.Where(farm => !alreadyHandledFarms.Contains(farm)))
            {
                alreadyHandledFarms.Add(farm);
                var resource = getFarmResource(farm);
                if (resource != null)
                {
                    yield return resource;
                }
            }
        }

        private static bool IsSecondaryResource(ResourceWrapper resourceWrapper)
        {
            return resourceWrapper.HasKeyword("Secondary");
        }

        private static IEnumerable<ResourceWrapper> GetUnaggregatedResources(IRequestWrapper request, string id)
        {
            var idRule = new QueryRule("Obrotro.Id", QueryOperator.HAS_VALUE, id);
            var emptyRule = new QueryRule("Obrotro.DisplayPath", QueryOperator.HAS_VALUE_OTHER_THAN, string.Empty);
            var query = new Query(Query.QuerySelectType.All, Query.QuerySourceSelectorType.Best, idRule, emptyRule);
            using (FindResourceByIdCounter.GetOperationTimer())
            {
                return EnumerateWingResources(request, query).Resources.Select(r => new ResourceWrapper(r)).ToList();
            }
        }

        ///<summary>
        /// Given a aggregated resource id, finds an aggregated resource from the supplied farm..
        ///</summary>
        ///<param name="request">Resource request.</param>
        ///<param name="aggregatedId">Resource id.</param>
        ///<param name="aggregatedResourceId">Aggregated Id object.</param>
        ///<param name="farmName">The farm name to search.</param>
        ///<returns>The resource matching the supplied id and farm name.</returns>
        public static ResourceWrapper FindAggregatedResourceForIdAndFarm(IRequestWrapper request, string aggregatedId, AggregatedResourceId aggregatedResourceId, string farmName)
        {
            var aggregatedIdRule = new QueryRule("Obrotro.AggregationId", QueryOperator.HAS_VALUE, aggregatedId);
            var emptyRule = new QueryRule("Obrotro.DisplayPath", QueryOperator.HAS_VALUE_OTHER_THAN, string.Empty);
            var farmRules = new QueryRule("Obrotro.NameOfSource", QueryOperator.HAS_VALUE, new[] { farmName });
            var query = new Query(Query.QuerySelectType.All, Query.QuerySourceSelectorType.All, aggregatedIdRule, emptyRule, farmRules);

            using (FindResourceByIdCounter.GetOperationTimer())
            {
                var resources = EnumerateWingResources(request, query).Resources;
                return resources.IsNullOrEmpty() ? null : new ResourceWrapper(resources);
            }
        }

        /// <summary>
        /// Extracts the EnumerationType from the QueryStatus.
        /// </summary>
        /// <param name="queryStatus">The Wing query results status.</param>
        /// <returns>EnumerationType</returns>
        public static EnumerationType ToEnumerationType(this QueryStatus queryStatus)
        {
            // A full result, or one where the status does not apply, counts as complete.
            if (QueryStatus.FULL.Equals(queryStatus) || QueryStatus.NOT_APPLICABLE.Equals(queryStatus))
            {
                return EnumerationType.Full;
            }
            if (QueryStatus.PARTIAL_PERSISTENT.Equals(queryStatus) || QueryStatus.PARTIAL_TEMPORARY.Equals(queryStatus))
            {
                return EnumerationType.Partial;
            }
            return EnumerationType.Failed;
        }

        /// <summary>
        /// Performs the wing query, wraps errors and only returns the required resources.
        /// </summary>
        private static QueryResult EnumerateWingResources(IRequestWrapper request, Query query)
        {
            try
            {
                QueryResult tempResult = request.Engine.findResources(query, request.Context);
                Resource[] resultsToReturn = tempResult.Resources.Where(IsNotIgnoredResourceType).ToArray();
                return new QueryResult(resultsToReturn, tempResult.Status);
            }
            catch (SourceIOException ex)
            {
                ResourcesLogger.LogNoFarmsAvailableError(ex);
                throw new FarmUnavailableException("Error performing query: ", ex);
            }
        }

        /// <summary>
        /// Performs the wing query asynchronously, wraps errors and only returns the required resources.
        /// </summary>
        private static async Task<QueryResult> EnumerateWingResourcesAsync(IRequestWrapper request, Query query)
        {
            try
            {
                var tempResult = await request.Engine.findResourcesAsync(query, request.Context).ConfigureAwait(false);
                Resource[] resultsToReturn = tempResult.Resources.Where(IsNotIgnoredResourceType).ToArray();
                return new QueryResult(resultsToReturn, tempResult.Status);
            }
            catch (SourceIOException ex)
            {
                ResourcesLogger.LogNoFarmsAvailableError(ex);
                throw new FarmUnavailableException("Error performing query: ", ex);
            }
        }

        private static bool IsNotIgnoredResourceType(Resource resource)
        {
            var resourceType = resource.GetResourceTypes().FirstOrDefault();
            return !ignoredResourceTypes.Contains(resourceType);
        }

        /// <summary>
        /// Creates a Wing query for the specified resource identifier.
        /// </summary>
        /// <param name="id">The resource identifier to search for.</param>
        /// <returns>The constructed Wing query</returns>
        private static Query BuildResourceIdQuery(String id)
        {
            var idRule = new QueryRule("Obrotro.Id", QueryOperator.HAS_VALUE, id);
            var emptyRule = new QueryRule("Obrotro.DisplayPath", QueryOperator.HAS_VALUE_OTHER_THAN, string.Empty);
            var query = new Query(Query.QuerySelectType.All, Query.QuerySourceSelectorType.Best, idRule, emptyRule);
            return query;
        }

        /// <summary>
        /// Builds a Wing query for the specified aggregated resource identifier for the specified farm.
        /// Matches on all farm attributes for resources without aggregation.
        /// </summary>
        /// <param name="aggregationId">The aggregation identifier to search for.</param>
        /// <param name="aggregationGroup">The aggregation group to search for.</param>
        /// <returns>The constructed Wing query</returns>
        private static Query BuildFirstAggregatedResourceIdQueryAllFarms(String aggregationId, String aggregationGroup)
        {
            var query = new Query(Query.QuerySelectType.All, Query.QuerySourceSelectorType.All, BaseQueryBuilder(aggregationId, aggregationGroup));
            return query;
        }

        /// <summary>
        /// Builds a Wing query for the specified aggregated resource identifier.
        /// Matches on all farm attributes for resources without aggregation.
        /// </summary>
        /// <param name="aggregationId">The aggregation identifier to search for.</param>
        /// <param name="aggregationGroup">The aggregation group to search for.</param>
        /// <returns>The constructed Wing query</returns>
        private static Query BuildFirstAggregatedResourceIdQueryBestFarms(String aggregationId, String aggregationGroup)
        {
            var query = new Query(Query.QuerySelectType.All, Query.QuerySourceSelectorType.Best, BaseQueryBuilder(aggregationId, aggregationGroup));
            return query;
        }

        /// <summary>
        /// Builds the base query for aggregated identifier.
        /// </summary>
        /// <param name="aggregationId">The aggregation identifier to search for.</param>
        /// <param name="aggregationGroup">The aggregation group to search for.</param>
        /// <returns>The base query</returns>
        private static QueryRule[] BaseQueryBuilder(String aggregationId, String aggregationGroup)
        {
            var aggregatedIdRule = new QueryRule("Obrotro.AggregationId", QueryOperator.HAS_VALUE, aggregationId);
            var groupRule = new QueryRule("Obrotro.AggregationGroup", QueryOperator.HAS_VALUE, aggregationGroup);
            var emptyRule = new QueryRule("Obrotro.DisplayPath", QueryOperator.HAS_VALUE_OTHER_THAN, string.Empty);
            return new[]
            {
                aggregatedIdRule,
                groupRule,
                emptyRule
            };
        }
    }
}
