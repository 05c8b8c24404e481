/*
 * Serves a GET that lists the configured endpoint routes as an XML document with a vendor content
 * type. Routing settings come from the service locator. Each route passes a combined filter built
 * from all registered IEndpointFilter instances and is mapped to a DTO whose URL is made absolute.
 * Relative routes are joined to the host base URL and application path. Absolute routes are kept
 * as they are, or, in a cloud deployment, moved onto the current host with their path kept.
 */
using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Contract;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Route;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints;

namespace Obrotro.DeliveryServices.Mvc.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    [OutputCache(CacheProfile = "NoCache")]
    public class EndpointsController : BaseMvcController
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Supplies the host base URL for relative endpoints. The constructor rejects null.
        /// </summary>
        private readonly Func<string> hostBaseUrlAccessor;

        /// <summary>
        /// Shared, stateless filter used when no filter is registered.
        /// </summary>
        private static readonly IEndpointFilter alwaysPassesFilter = new AlwaysPassesFilter();

        public EndpointsController()
            : this(RoutingHelper.GetHostBaseUrl)
        {
        }

        public EndpointsController(Func<string> hostBaseUrlAccessor)
        {
            if (hostBaseUrlAccessor == null)
            {
                throw new ArgumentNullException("hostBaseUrlAccessor");
            }
            this.hostBaseUrlAccessor = hostBaseUrlAccessor;
        }

        /// <summary>
        /// Endpoints Entry-point
        /// </summary>
        /// <returns>ActionResult</returns>
        /// <remarks>
        /// Uri - /Endpoints
        /// </remarks>
        [AcceptVerbs(HttpVerbs.Get)]
        [EncodingFilter(Order = (int)ActionFilterLocation.MvcDefaultParamSanitization)]
        [AcceptResponseContentTypes("application/vnd.obrotro.endpoints+xml", Order = 2)]
        [ControllerExceptionHandler(Order = (int)ActionFilterLocation.OutputContentType)]
        public ActionResult Endpoints()
        {
            var routingSettings = ServiceLocation.GetInstanceOrDefault<RoutingSettings>();

            if (routingSettings == null)
            {
                Tracer.WriteError("Routing configuration missing or invalid, unable to return endpoints");
                // Missing settings produce a 500 rather than an empty list.
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }

            IEndpointFilter endpointFilter = GetEndpointFilter();
            // A null Endpoints collection is treated as empty. The query is deferred, so filtering
            // and URL building happen during ToList below, within this request.
            var allowedEndpoints = (routingSettings.Endpoints ?? Enumerable.Empty<EndpointRoute>())
                                                            .Where(endpointRoute => endpointFilter.Passes(endpointRoute))
                                                            .Select(endpointRoute => new EndpointDto
                                                                {
                                                                    Id = endpointRoute.Id,
                                                                    Url = GetEndpointAbsoluteUrl(endpointRoute),
                                                                    Capabilities = endpointRoute.Capabilities
                                                                });
            var endpoints = new EndpointsDto
            {
                Endpoints = allowedEndpoints.ToList()
            };
            var result = Xml(endpoints, "application/vnd.obrotro.endpoints+xml");
            return result;
        }

        /// <summary>
        /// Zero filters give the pass-all filter and one filter is used directly. Two or more are
        /// combined, so a route must pass every one.
        /// </summary>
        private IEndpointFilter GetEndpointFilter()
        {
            var filters = ServiceLocation.GetAllInstances<IEndpointFilter>().ToList();
            if (CollectionUtils.IsNullOrEmpty(filters))
            {
                return alwaysPassesFilter;
            }

            if (filters.Count == 1)
            {
                return filters[0];
            }

            return new MustPassAllFilter(filters);
        }

        private class MustPassAllFilter : IEndpointFilter
        {
            private readonly List<IEndpointFilter> filters;

            public MustPassAllFilter(IEnumerable<IEndpointFilter> filters)
            {
                this.filters = filters.ToList();
            }

            public bool Passes(EndpointRoute endpoint)
            {
                // All stops at the first filter that rejects the route, so later filters are not
                // called for that route.
                return this.filters.All(filter => filter.Passes(endpoint));
            }
        }

        private class AlwaysPassesFilter : IEndpointFilter
        {
            public bool Passes(EndpointRoute endpoint)
            {
                return true;
            }
        }

        private string GetEndpointAbsoluteUrl(EndpointRoute endpointRoute)
        {
            if (endpointRoute.IsAbsoluteUrl)
            {
                var baseUrl = RoutingHelper.GetHostBaseUrl();
                var cloud = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();

                if (cloud != null)
                {
                    var uri = new Uri(endpointRoute.Url);
                    var path = baseUrl + uri.AbsolutePath;
                    return path;
                }
                else
                {
                    return endpointRoute.Url;
                }
            }

            return GetFullUrl(endpointRoute.Url);
        }

        private string GetFullUrl(string relativeUrl)
        {
            HttpRequestBase request = HttpContext.Request;
            string hostBaseUrl = this.hostBaseUrlAccessor();
            // A null application path is treated as empty before combining.
            string appPath = request.ApplicationPath ?? string.Empty;
            return RoutingHelper.PathCombine(hostBaseUrl, appPath, relativeUrl);
        }
    }
}
