/*
 * Describes a service by its identity, type, address and the gateway, optimal-gateway and beacon
 * references it carries, plus a separate summary of internal and external beacons. Both
 * constructors start every list empty, so callers can add items at once.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.ServiceRecords.Configuration;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.DTO
{
    public class ServiceDTO
    {

        public ServiceDTO()
        {
            GatewayRefs = new List<GatewayRefDto>();
            OptimalGatewayRefs = new List<OptimalGatewayRefDTO>();
            InternalBeacons = new List<BeaconDTO>();
            ExternalBeacons = new List<BeaconDTO>();
        }


        public string ID
        {
            get;
            set;
        }
        public string ServiceRef
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }
        public ServiceType ServiceType
        {
            get;
            set;
        }
        public string Address
        {
            get;
            set;
        }
        public string Description
        {
            get;
            set;
        }
        /// <summary>
        /// Each entry names a gateway by RefId and flags whether it is this service's default.
        /// </summary>
        public List<GatewayRefDto> GatewayRefs
        {
            get;
            set;
        }
        public List<OptimalGatewayRefDTO> OptimalGatewayRefs
        {
            get;
            set;
        }

        /// <summary>
        /// The public setters can replace these lists, including with null.
        /// </summary>
        public List<BeaconDTO> InternalBeacons
        {
            get;
            set;
        }

        public List<BeaconDTO> ExternalBeacons
        {
            get;
            set;
        }
    }

    public class BeaconsSummary
    {
        public BeaconsSummary()
        {
            InternalBeacons = new List<BeaconDTO>();
            ExternalBeacons = new List<BeaconDTO>();
        }

        /// <summary>
        /// The private setters mean the summary's lists cannot be replaced from outside, only
        /// filled, so they stay non-null.
        /// </summary>
        public List<BeaconDTO> InternalBeacons
        {
            get;
            private set;
        }

        public List<BeaconDTO> ExternalBeacons
        {
            get;
            private set;
        }
    }
}
