// Stand-in for the admin authentication model's AuthenticationProtocol: one authentication protocol
// deployed on an authentication service.
namespace Obrotro.DeliveryServices.Admin.Authentication.Model
{
    public class AuthenticationProtocol
    {
        public string FeatureClassId { get; set; }
        public string ProtocolChoice { get; set; }
        public bool Enabled { get; set; }
    }
}
