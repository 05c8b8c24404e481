using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;

namespace Obrotro.DeliveryServices.Admin.Stores.Controllers
{
    /// <summary>
    /// Resolves a service's gateway references against the known gateways.
    /// </summary>
    public static class GatewayUtilities
    {
        /// <summary>
        /// The gateways the references name, in reference order; references to unknown gateways are
        /// left out, and with no known gateways the list is empty.
        /// </summary>
        public static List<GatewayDTO> PopulateGatewayReferences(List<GatewayRefDto> gatewayRefs, List<GatewayDTO> allGatewayDetails)
        {
            if (allGatewayDetails == null)
            {
                return new List<GatewayDTO>();
            }

            return gatewayRefs
                .Select(gatewayRef => allGatewayDetails.FirstOrDefault(gateway => gateway.ID == gatewayRef.RefId))
                .Where(gateway => gateway != null)
                .ToList();
        }
    }
}
