/*
 * Hides endpoints that carry the nonAnonymousOnly capability when the store is anonymous; in a
 * non-anonymous store every endpoint passes.
 */
using Obrotro.DeliveryServices.ResourcesCommon.Web.Utilities;
using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    /// <summary>
    /// Filters resource endpoints from a non anonymous environment.
    /// </summary>
    public class AnonymousEndpointFilter : IEndpointFilter
    {
        /// <summary>
        /// Read once when the filter is constructed, so each instance keeps the anonymity it saw at
        /// that moment.
        /// </summary>
        private readonly bool isAnonymous = StoreAnonymousUtilities.IsAnonymous();
        private const string nonAnonymousCapability = "nonAnonymousOnly";

        public bool Passes(EndpointRoute endpoint)
        {
            return !isAnonymous || endpoint.Capabilities == null || !endpoint.Capabilities.Contains(nonAnonymousCapability);
        }
    }
}
