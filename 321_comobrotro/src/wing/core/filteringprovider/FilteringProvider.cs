/*
 * Wraps another provider and removes resources from its query results according to the configured
 * ResourceFiltering. The sync and async queries both return results for the prelaunch scopes
 * unfiltered. Other results go through GetFilteredResult, which keeps current-session resources
 * and asks ResourceFiltering about each other resource's effective type and keywords.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.wing.config;
using InternalAPI.MPSSourceApi;
using PublicAPI;

namespace com.obrotro.wing.core.filteringprovider
{
    /// <summary>
    /// This provider filters the resources based on the configured resource filtering
    /// </summary>
    public class FilteringProvider : ITransformer
    {
        private readonly ResourceFiltering resourceFiltering;
        private readonly IProvider provider;

        public FilteringProvider(IProvider provider, ResourceFiltering filtering)
        {
            if (filtering == null)
            {
                throw new ArgumentNullException("filtering");
            }
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            this.resourceFiltering = filtering;
            this.provider = provider;
        }

        public IProvider Source
        {
            get { return provider; }
        }

        public async System.Threading.Tasks.Task<QueryResult> findResourcesAsync(Query query, Context env)
        {
            var result = await this.Source.findResourcesAsync(query, env);
            // Prelaunch scopes skip filtering entirely, so their resources come back exactly as
            // the source returned them.
            if (env.ScopeInfo == "$ANONYMOUS_PRELAUNCH$" || env.ScopeInfo == "$PRELAUNCH$")
            {
                WingTraceHelper.Tracer.WriteInformation("[FilteringProvider]: PreLaunch Resource, No need to filter.");
                return result;
            }
            return GetFilteredResult(result);
        }

        public QueryResult findResources(Query query, Context env)
        {
            var result = this.Source.findResources(query, env);
            if (env.ScopeInfo == "$ANONYMOUS_PRELAUNCH$" || env.ScopeInfo == "$PRELAUNCH$")
            {
                WingTraceHelper.Tracer.WriteInformation("[FilteringProvider]: PreLaunch Resource, No need to filter.");
                return result;
            }
            return GetFilteredResult(result);
        }

        public void Dispose()
        {
        }

        private QueryResult GetFilteredResult(QueryResult originalResult)
        {
            // With filtering disabled, or a null result, the source's result is returned unchanged
            // rather than copied.
            if (!resourceFiltering.FilteringEnabled || originalResult == null)
            {
                WingTraceHelper.Tracer.WriteInformation("[FilteringProvider]: no filters applied");
                return originalResult;
            }

            // A new QueryResult keeps the original status with only the included resources, in
            // their original order.
            List<Resource> filteredResult = originalResult.Resources.Where(ShouldIncludeResource).ToList();
            return new QueryResult(filteredResult, originalResult.Status);
        }

        private bool ShouldIncludeResource(Resource res)
        {
            // Only the first declared resource type is checked.
            string resourceType = res.GetResourceTypes()[0];
            // Current-session resources are always kept, whatever the filter says.
            if (resourceType.Equals("Obrotro.MPS.CurrentSessions"))
            {
                return true;
            }
            if (resourceType.Equals("Obrotro.MPS.Session"))
            {
                resourceType = res.GetSessionResourceType();
            }

            // The treat-as-app check runs last, so it overrides the session type chosen just
            // above.
            if (res.GetIsTreatAsApp())
            {
                resourceType = "Obrotro.MPS.Application";
            }

            var shouldIncludeResource = resourceFiltering.ShouldIncludeResource(resourceType, res.GetKeywords());
            return shouldIncludeResource;
        }
    }
}
