// The admin web site model's CreateSiteInfo: what the create-site wizard hands to the business
// layer (site location, https from the host base URL, the store it serves).
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.Model
{
    public class CreateSiteInfo : CreateSiteInfoBase
    {
        public CreateSiteInfo(string hostBaseUrl, IISSite iisSite)
            : base(hostBaseUrl, iisSite)
        {
        }

        public string StoreUrl { get; set; }
        public bool IsWebReceiverDefaultSite { get; set; }
    }
}
