// Stand-in for the admin authentication model's AuthenticationPackage: a package that brings an
// authentication protocol, selected for deployment through IsSelected.
namespace Obrotro.DeliveryServices.Admin.Authentication.Model
{
    public class AuthenticationPackage : Package
    {
        public bool IsSelected { get; set; }
    }
}
