using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints
{
    public static class ExternalEndpointsHelper
    {
        /// <summary>
        /// The endpoints that the routing section lists by absolute URL.
        /// </summary>
        public static IEnumerable<EndpointRoute> GetExternalEndpoints(RoutingSection section)
        {
            return section.ExternalEndpoints.Entries()
                .Select(endpoint => new EndpointRoute
                {
                    Id = endpoint.Id,
                    Url = endpoint.Url,
                    IsAbsoluteUrl = true,
                    Capabilities = string.IsNullOrEmpty(endpoint.Capabilities) ? null : endpoint.Capabilities.Split(',').ToList()
                })
                .ToList();
        }
    }
}
