using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Web.Route.Configuration.Diagnostics;
using Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints;

namespace Obrotro.DeliveryServices.Web.Route.Configuration
{
    /// <summary>
    /// Builds the RoutingSettings from the routing section and the endpoints of the route tables.
    /// </summary>
    public class RoutingSectionParser
    {
        /// <summary>
        /// Null, with the error logged, when the routing section is missing or invalid. Skipped
        /// routes and repeated endpoint ids are logged; the first endpoint of each id is kept, the
        /// route tables' ahead of the section's external ones.
        /// </summary>
        public RoutingSettings CreateRoutingConfiguration()
        {
            RoutingSection section = GetRoutingSection();
            if (section == null)
            {
                RoutingLogger.LogMissingOrInvalidRoutingConfigurationError(RoutingSection.DefaultSectionName);
                return null;
            }

            InvalidEndpointsState invalidEndpointsState;
            List<EndpointRoute> endpoints = InternalEndpointsHelper.GetInternalEndpoints(out invalidEndpointsState)
                .Concat(ExternalEndpointsHelper.GetExternalEndpoints(section))
                .ToList();

            if (invalidEndpointsState.EmptyEndpointCount > 0)
            {
                EndpointsLogger.LogEmptyEndpointIdIgnoredWarning();
            }
            if (invalidEndpointsState.CapabilitiesWithoutEndpointCount > 0)
            {
                EndpointsLogger.LogIgnoringProtocolsWithNoEndpointIdWarning();
            }
            foreach (var repeated in endpoints.GroupBy(endpoint => endpoint.Id).Where(group => group.Count() > 1))
            {
                EndpointsLogger.LogMultipleEndpointsForId(repeated.Key);
            }

            return new RoutingSettings
            {
                HostBaseUrl = section.HostBaseUrl,
                ServiceName = section.ServiceName,
                Endpoints = endpoints.DistinctPreservingOrder().ToList()
            };
        }

        private static RoutingSection GetRoutingSection()
        {
            try
            {
                return ConfigurationUtil.GetSection(RoutingSection.DefaultSectionName) as RoutingSection;
            }
            catch (ConfigurationErrorsException ex)
            {
                EndpointsTraceHelper.Tracer.WriteError("Invalid routing section: {0}", ex.Message);
                return null;
            }
        }
    }
}
