// The admin store model's StoreSiteSummary: one store service as the console shows it, read from the
// store's configuration or from the script module's summary objects.
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.Wing.Model;

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    public class StoreSiteSummary : SiteSummaryBase
    {
        private readonly List<Endpoint> endpoints = new List<Endpoint>();
        private readonly List<string> gatewayKeys = new List<string>();
        private readonly List<Farmset> farmsets = new List<Farmset>();
        private readonly List<WebReceiverSiteSummary> webReceiverSummaries = new List<WebReceiverSiteSummary>();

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

        /// <summary>The authentication service the store uses (at AuthServiceSiteId and AuthServiceVirtualPath).</summary>
        public AuthenticationSiteSummary AuthSummary { get; set; }

        /// <summary>The roaming account that publishes the store; null when none does.</summary>
        public AccountDto Account { get; set; }

        public bool IsPublished { get; set; }

        /// <summary>The remote access the store's gateways give, as the console shows it.</summary>
        public string AccessLevel { get; set; }

        public List<Endpoint> Endpoints { get { return endpoints; } }
        public List<string> GatewayKeys { get { return gatewayKeys; } }
        public List<Farmset> Farmsets { get { return farmsets; } }

        /// <summary>The web sites of the store.</summary>
        public List<WebReceiverSiteSummary> WebReceiverSummaries { get { return webReceiverSummaries; } }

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
