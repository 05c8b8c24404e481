// Stand-in for the admin authentication model's AuthenticationSiteSummary: an authentication
// service's IIS site and its protocols.
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Authentication.Model
{
    public class AuthenticationSiteSummary
    {
        public AuthenticationSiteSummary()
        {
            Protocols = new List<AuthenticationProtocol>();
        }

        public IISSiteDetails IISSiteDetails { get; set; }
        public List<AuthenticationProtocol> Protocols { get; set; }
    }
}
