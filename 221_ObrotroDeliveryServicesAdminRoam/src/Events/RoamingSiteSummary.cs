/*
 * Extends the shared site summary with the roaming service's gateways, beacons, service records
 * and accounts, which RoamingServiceExtension fills in. ServiceUrlName is a fixed label, and
 * ServiceUrl appends "/Accounts" to Url or stays null while Url is null.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.StoreFront.Model.Roaming;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Events
{
    public class RoamingSiteSummary : SiteSummaryBase
    {
        public List<GatewayDTO> Gateways { get; set; }
        public List<BeaconDTO> InternalBeacons { get; set; }
        public List<BeaconDTO> ExternalBeacons { get; set; }
        public List<ServiceDTO> ServiceRecords { get; set; }
        public List<AccountDto> Accounts { get; set;}

        public override string ServiceUrlName
        {
            get { return "Roaming Service"; }
        }

        public override string ServiceUrl
        {
            get { return null == Url ? null : string.Format("{0}/Accounts", Url); }
        }
    }
}
