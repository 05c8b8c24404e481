// Stand-in for the admin authentication model's AuthenticationPackage: a package that brings an
// authentication protocol, selected for deployment through IsSelected.
namespace Obrotro.DeliveryServices.Admin.Authentication.Model
{
    public class AuthenticationPackage : Package
    {
        public bool IsSelected { get; set; }
        public bool IsEnabled { get; set; }
        public string ProtocolChoice { get; set; }
        public string ProtocolDisplayName { get; set; }
        public string ProtocolDisplayNameWithAccessModifier { get; set; }
        public string UsageInformation { get; set; }
        public bool Display { get; set; }
        public int DisplayOrder { get; set; }
        public bool RequiresDomain { get; set; }
    }
}
