// The admin store model's CreateStoreInfo: what the create-store wizard hands to the business layer
// (site location, https from the host base URL, the authentication and web sites, the farms).
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Wing.Model;

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    public class CreateStoreInfo : CreateSiteInfoBase
    {
        public CreateStoreInfo(string hostBaseUrl, IISSite iisSite)
            : base(hostBaseUrl, iisSite)
        {
        }

        public Farmset Farmset { get; set; }
        /// <summary>Whether the new store synchronises its subscriptions' applications (not yet offered: Skip).</summary>
        public ApplicationSyncronizationOption EnableSynchronization { get; set; }
        public bool IsAnonymous { get; set; }
        public string AuthVirtualPath { get; set; }
        public string WebReceiverVirtualPath { get; set; }
        public bool IsWebReceiverDefaultSite { get; set; }
    }
}
