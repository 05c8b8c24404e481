// Stand-in for the admin authentication model's CreateAuthenticationSiteInfo: what a new
// authentication service is created from (its site details come from the base).
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Authentication.Model
{
    public class CreateAuthenticationSiteInfo : CreateSiteInfoBase
    {
        public CreateAuthenticationSiteInfo(string hostBaseUrl, IISSite iisSite)
            : base(hostBaseUrl, iisSite)
        {
        }
    }
}
