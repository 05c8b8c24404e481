/*
 * Collects endpoint routes from the route tables RouteTableHelper returns, turning each route
 * whose data holds a non-empty endpointId into a relative-URL EndpointRoute. Skipped routes yield
 * null and are left out, while ExtractEndpoint tallies empty ids and capabilities without an id on
 * one InvalidEndpointsState created per public call.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints
{
    public static class InternalEndpointsHelper
    {
        public const string EndpointCapabilitiesKey = "endpointCapabilities";
        public const string EndpointIdKey = "endpointId";

        public static IEnumerable<EndpointRoute> GetInternalEndpoints( out InvalidEndpointsState invalidEndpointsState, bool ignoreInvalidSections = false)
        {
            invalidEndpointsState = new InvalidEndpointsState();
            return GetInternalEndpoints(invalidEndpointsState, ignoreInvalidSections);
        }

        private static IEnumerable<EndpointRoute> GetInternalEndpoints(InvalidEndpointsState invalidEndpointsState, bool ignoreInvalidSections)
        {
            // ToList forces the whole query to run now, so the counters on invalidEndpointsState
            // are complete when the out parameter is read; a lazy sequence would leave them at
            // zero until enumerated.
            return RouteTableHelper.GetAllRouteTableElements(ignoreInvalidSections)
                .SelectMany(GetRouteElements)
                .Select(routeElement => ExtractEndpoint(routeElement, invalidEndpointsState))
                .WhereNotNull().ToList();
        }

        private static IEnumerable<RouteElement> GetRouteElements(RouteTableElement routeTable)
        {
            return routeTable.Routes.Entries();
        }

        private static EndpointRoute ExtractEndpoint(RouteElement route, InvalidEndpointsState invalidEndpointsState)
        {
            if (route.Data == null)
            {
                return null;
            }

            // Only entries with IsValueSet are kept; two kept entries with the same Name make
            // ToDictionary throw.
            Dictionary<string, string> routeRunTimeData =
                route.Data.Entries()
                    .Where(objectElement => objectElement.IsValueSet)
                    .ToDictionary(objectElement => objectElement.Name,
                        objectElement => objectElement.Value);
            string endpointId;
            string capabilities;
            routeRunTimeData.TryGetValue(EndpointIdKey, out endpointId);
            routeRunTimeData.TryGetValue(EndpointCapabilitiesKey, out capabilities);

            // A present but empty endpointId counts as empty; an absent one with capabilities
            // counts as capabilities without an id; a route with neither key is dropped without
            // counting.
            if (string.IsNullOrEmpty(endpointId))
            {
                if (endpointId == string.Empty)
                {                    
                    invalidEndpointsState.EmptyEndpointCount++;
                }
                else if (capabilities != null)
                {
                    invalidEndpointsState.CapabilitiesWithoutEndpointCount++;
                }
                return null;
            }

            return new EndpointRoute
            {
                Id = endpointId,
                Url = route.Url,
                IsAbsoluteUrl = false,
                Capabilities = capabilities != null ? capabilities.Split(',').ToList() : null
            };
        }
    }

    public class InvalidEndpointsState
    {
        public int EmptyEndpointCount { get; set; }

        public int CapabilitiesWithoutEndpointCount { get; set; }
    }
}
