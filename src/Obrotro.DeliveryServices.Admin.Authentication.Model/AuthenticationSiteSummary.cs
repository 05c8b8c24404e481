// Stand-in for the admin authentication model's AuthenticationSiteSummary: an authentication
// service's IIS site and its protocols.
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Authentication.Model
{
    public class AuthenticationSiteSummary : SiteSummaryBase
    {
        private readonly List<string> merchandisingServers = new List<string>();

        public AuthenticationSiteSummary()
        {
            Protocols = new List<AuthenticationProtocol>();
        }

        public List<AuthenticationProtocol> Protocols { get; set; }
        public List<string> MerchandisingServers { get { return merchandisingServers; } }

        public override string ServiceUrlName
        {
            get { return "Authentication Service"; }
        }

        public override string ServiceUrl
        {
            get { return Url; }
        }
    }
}
