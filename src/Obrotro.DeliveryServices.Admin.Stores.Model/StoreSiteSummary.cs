// The admin store model's StoreSiteSummary: one store service as the console shows it, read from the
// store's configuration or from the script module's summary objects.
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Wing.Model;

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    public class StoreSiteSummary : SiteSummaryBase
    {
        private readonly List<Endpoint> endpoints = new List<Endpoint>();
        private readonly List<string> gatewayKeys = new List<string>();
        private readonly List<Farmset> farmsets = new List<Farmset>();

        public bool IsApplicationSyncEnabled { get; set; }
        public bool IsPnaSupportEnabled { get; set; }
        public bool IsDefaultStoreForPnaService { get; set; }
        public bool IsKerberosDelegationEnabled { get; set; }
        public bool IsLockedDown { get; set; }
        public bool IsAnonymous { get; set; }
        public long AuthServiceSiteId { get; set; }
        public string AuthServiceVirtualPath { get; set; }
        public string X1NativeEndpointSite { get; set; }
        public GenericApplicationsOptions GenericApplicationsOptions { get; set; }
        public SecureAccessOptions SecureAccessOptions { get; set; }
        public List<OptimalGateway> OptimalGateways { get; set; }

        public List<Endpoint> Endpoints { get { return endpoints; } }
        public List<string> GatewayKeys { get { return gatewayKeys; } }
        public List<Farmset> Farmsets { get { return farmsets; } }

        /// <summary>
        /// The farm set named "Default", else the first; null when the store has none.
        /// </summary>
        public Farmset GetDefaultFarmSet()
        {
            return Farmsets.DefaultFarmset();
        }

        public override string ServiceUrlName
        {
            get { return "Store Service"; }
        }

        public override string ServiceUrl
        {
            get { return Url; }
        }
    }
}
