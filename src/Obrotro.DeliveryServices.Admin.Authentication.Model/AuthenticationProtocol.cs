// Stand-in for the admin authentication model's AuthenticationProtocol: one authentication protocol
// deployed on an authentication service.
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Authentication.Model
{
    public class AuthenticationProtocol
    {
        public AuthenticationProtocol()
        {
            Dependencies = new List<string>();
        }

        public string FeatureClassId { get; set; }
        public string ProtocolChoice { get; set; }
        public bool Enabled { get; set; }
        public string DisplayName { get; set; }
        public string UsageInformation { get; set; }
        public bool Display { get; set; }
        public int DisplayOrder { get; set; }
        public IList<string> Dependencies { get; set; }
    }
}
