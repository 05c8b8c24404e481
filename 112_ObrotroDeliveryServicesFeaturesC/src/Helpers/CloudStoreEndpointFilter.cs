using Obrotro.DeliveryServices.Mvc.Controllers;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints;
using System;
using System.Linq;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Features.CloudStore.Service.Helpers
{
    /// <summary>
    /// Used to provide endpoint specific filtering
    /// </summary>
    public class CloudStoreEndpointFilter : IEndpointFilter
    {
        private const string CasTicketEndpointId = "CasTicket";
        /// <summary>
        /// Used to specify whether a given endpoint is enabled (or disabled) in Cloud Store
        /// </summary>
        /// <param name="endpoint">The endpoint</param>
        /// <returns>True to process the given endpoint or false to ignore the endpoint</returns>
        public bool Passes(EndpointRoute endpoint)
        {
            ICloudCustomer usersCloudCustomerConfiguration = ServiceLocation.GetInstanceOrDefault<ICloudCustomer>();
            // Only the CasTicket endpoint is gated; every other endpoint always passes.
            var casEndpoint = endpoint.Id == CasTicketEndpointId;
            if (casEndpoint)
            {
                // Enabled only when the customer exists, its canary list contains
                // "StorefrontCasTickets" in any letter case, and a back-end URL is set; a null
                // customer or null canary list disables the endpoint rather than throwing.
                return (usersCloudCustomerConfiguration?.FeatureCanaries != null && usersCloudCustomerConfiguration.FeatureCanaries.Contains("StorefrontCasTickets", StringComparer.OrdinalIgnoreCase)
                    && !String.IsNullOrEmpty(usersCloudCustomerConfiguration.CasServiceBaseUrl));
            }

            return true;
        }
    }
}
