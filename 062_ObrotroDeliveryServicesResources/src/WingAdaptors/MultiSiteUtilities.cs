/*
 * Finds the user's active or disconnected sessions in an aggregation group across all sources, to
 * tell which farms already hold sessions. Each public method builds the same three-rule session
 * query and may narrow it to one farm by source name. It then runs the query against the request's
 * engine, synchronously or asynchronously. Execution uses the context returned by
 * request.Context.Copy() with NeedRandomId set, and source IO failures surface as
 * FarmUnavailableException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Diagnostics;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing;
using Obrotro.DeliveryServices.Configuration;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.WING.Adaptors;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    public static class MultiSiteUtilities
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        public static IEnumerable<Resource> GetSessionsForAggregatedFarm(IRequestWrapper request, string aggregationGroup, string farmName)
        {
            // Select All returns every matching session, so the count logged below is the full
            // number found on that farm.
            var query = BuildEnumerateAggregationSessionsQuery(Query.QuerySelectType.All, aggregationGroup);

            query.Rules.Add(new QueryRule("Obrotro.NameOfSource", QueryOperator.HAS_VALUE, farmName));
            var queryResult = ExecuteFindResourcesWing(request, query);
            Tracer.WriteInformation("SessionExistsForAggregatedFarm: Found {0} existing sessions on farm '{1}'", queryResult.Resources.Count, farmName);
            return queryResult.Resources;
        }

        public static async Task<bool> SessionExistsForAggregatedFarmAsync(IRequestWrapper request, string aggregationGroup, string farmName)
        {
            // Select First asks for only the first match, which is enough for an existence check.
            var query = BuildEnumerateAggregationSessionsQuery(Query.QuerySelectType.First, aggregationGroup);

            query.Rules.Add(new QueryRule("Obrotro.NameOfSource", QueryOperator.HAS_VALUE, farmName));
            var queryResult = await ExecuteFindResourcesWingAsync(request, query);
            Tracer.WriteInformation("SessionExistsForAggregatedFarm: Found {0} existing sessions on farm '{1}'", queryResult.Resources.Count, farmName);
            // A null or empty resource list both mean no session exists.
            return !queryResult.Resources.IsNullOrEmpty();
        }

        public static List<string> FindAggregatedFarmsWithActiveSessions(IRequestWrapper request, string aggregationGroup)
        {
            var queryResult = ExecuteFindResourcesWing(request, BuildEnumerateAggregationSessionsQuery(Query.QuerySelectType.All, aggregationGroup));
            // Example: sessions from farms A, A and B give ["A", "B"], in first-seen order.
            var uniqueFarmNames = queryResult.Resources.Select(res => res.GetNameOfSource()).Distinct().ToList();
            return uniqueFarmNames;
        }

        public static async Task<List<string>> FindAggregatedFarmsWithActiveSessionsAsync(IRequestWrapper request, string aggregationGroup)
        {
            var queryResult = await ExecuteFindResourcesWingAsync(request, BuildEnumerateAggregationSessionsQuery(Query.QuerySelectType.All, aggregationGroup));
            var uniqueFarmNames = queryResult.Resources.Select(res => res.GetNameOfSource()).Distinct().ToList();
            return uniqueFarmNames;
        }

        private static Query BuildEnumerateAggregationSessionsQuery(Query.QuerySelectType selectType, string aggregationGroup)
        {
            var resourceTypeRule = new QueryRule("Obrotro.ResourceType", QueryOperator.HAS_VALUE, "Obrotro.MPS.Session");
            // Only active and disconnected sessions count; this one rule carries both states as an
            // array.
            var sessionStateRule = new QueryRule("Obrotro.MPS.SessionState", QueryOperator.HAS_VALUE, new[] { MPSSessionState.ACTIVE, MPSSessionState.DISCONNECTED });
            var aggregationGroupRule = new QueryRule("Obrotro.AggregationGroup", QueryOperator.HAS_VALUE, aggregationGroup);

            // The three base rules are set here; callers may add a farm rule to query.Rules after
            // this returns.
            var query = new Query(selectType, Query.QuerySourceSelectorType.All, resourceTypeRule, sessionStateRule, aggregationGroupRule);
            return query;
        }

        private static QueryResult ExecuteFindResourcesWing(IRequestWrapper request, Query query)
        {
            try
            {
                //5132 - Launch should never randomize instead get the Device ID from cookie at launch.
                //However for MultiSite App aggregation we need to retain the Random device ID so that 
                //user gets the appropriate sessions across farms.
                var context = request.Context.Copy();
                // The flag is set on the context returned by Copy(), and that context is what the
                // engine receives. The log line reads the device ID from the request's own
                // context.
                context.ClientDeviceInfo.NeedRandomId = true;
                Tracer.WriteInformation("MultiSiteUtilitiesExecuteFindResourcesWing: marking device id '{0}' needs to be randomized", request.Context.ClientDeviceInfo.DeviceId);
                
                return request.Engine.findResources(query, context);
            }
            catch (SourceIOException soiex)
            {
                // Source IO failures are logged as no farms available and rethrown as
                // FarmUnavailableException, with the original as the inner exception. Other
                // exceptions pass through unchanged.
                ResourcesLogger.LogNoFarmsAvailableError(soiex);
                throw new FarmUnavailableException("Error performing query: ", soiex);
            }
        }

        private static async Task<QueryResult> ExecuteFindResourcesWingAsync(IRequestWrapper request, Query query)
        {
            try
            {
                //5132 - Launch should never randomize instead get the Device ID from cookie at launch.
                //However for MultiSite App aggregation we need to retain the Random device ID so that 
                //user gets the appropriate sessions across farms.
                var context = request.Context.Copy();
                context.ClientDeviceInfo.NeedRandomId = true;
                Tracer.WriteInformation("MultiSiteUtilitiesExecuteFindResourcesWing: marking device id '{0}' needs to be randomized", request.Context.ClientDeviceInfo.DeviceId);

                // Awaited inside the try, so a SourceIOException from the async query is caught
                // and converted just as on the sync path.
                return await request.Engine.findResourcesAsync(query, context);
            }
            catch (SourceIOException soiex)
            {
                ResourcesLogger.LogNoFarmsAvailableError(soiex);
                throw new FarmUnavailableException("Error performing query: ", soiex);
            }
        }
    }
}
