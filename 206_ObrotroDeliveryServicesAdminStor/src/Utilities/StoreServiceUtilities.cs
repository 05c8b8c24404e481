using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.StoreFrontConfiguration;

namespace Obrotro.DeliveryServices.Admin.Stores.Utilities
{
    /// <summary>
    /// The roaming records a store's remote access needs beside its own service record.
    /// </summary>
    public static class StoreServiceUtilities
    {
        /// <summary>
        /// The store's VPN service record (the one full VPN access is annotated with), named as the
        /// roaming service names it: ref in the VPN format of the store's service ref, name "VPN - "
        /// and the store service's name, no address; it keeps the store service's gateways and beacons.
        /// </summary>
        public static ServiceDTO CreateVPNServiceDto(ServiceDTO storeService, StoreSiteSummary store)
        {
            return new ServiceDTO
            {
                ID = Guid.NewGuid().ToString(),
                ServiceRef = string.Format(StringFormatConstants.Roaming.ServiceRecordVpnAccountFormat, store.IISSiteDetails.GetServiceRef()),
                Name = string.Format("VPN - {0}", storeService.Name),
                ServiceType = ServiceType.VPN,
                Address = string.Empty,
                Description = storeService.Description,
                GatewayRefs = new List<GatewayRefDto>(storeService.GatewayRefs),
                InternalBeacons = new List<BeaconDTO>(storeService.InternalBeacons),
                ExternalBeacons = new List<BeaconDTO>(storeService.ExternalBeacons)
            };
        }
    }
}
