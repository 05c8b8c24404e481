// Stand-in for the admin authentication model's CreateAuthenticationSiteInfo: what a new
// authentication service is created from (no member of it is called yet).
namespace Obrotro.DeliveryServices.Admin.Authentication.Model
{
    public class CreateAuthenticationSiteInfo
    {
    }
}
