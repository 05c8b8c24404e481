// The admin console's store operations (implemented by StoresBL, 142).
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.Model.Store.Summary;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces
{
    public interface IStoresBL
    {
        List<StoreService> GetStoreObjects();
        StoreService GetStoreObject(IISSiteDetails site);
        StorePnaSummary GetStorePnaSummary(StoreService storeService);
        void SaveStoreObject(StoreService storeService);
        List<StoreSiteSummary> GetStores();
        StoreSiteSummary GetStore(IISSiteDetails issSiteDetails);
        StoreSiteSummary GetSummary(IISSiteDetails storeSiteDetails);
        List<Endpoint> GetExternalEndpoints(IISSiteDetails storeSiteDetails);
        List<string> GetReceiverX1SiteVirtualPaths(IISSiteDetails storeSiteDetails);
        string GetX1EndpointSiteForStore(IISSiteDetails storeSiteDetails);
        void CreateStore(CreateStoreInfo createStoreInfo);
        void CreateAnonymousStore(CreateStoreInfo createStoreInfo);
        void DisableSubscriptions(IISSiteDetails storeSiteDetails);
        void EnableSubscriptions(IISSiteDetails storeSiteDetails);
        void UpdateGenericApplications(IISSiteDetails iisSiteDetails, GenericApplicationsOptions genericApplicationsOptions);
        void UpdateSecureAccess(IISSiteDetails iisSiteDetails, SecureAccessOptions secureAccessOptions);
        void UpdateGateways(IISSiteDetails iisSiteDetails, IEnumerable<Gateway> gateways);
        void RemoveService(IISSiteDetails iisSiteDetails);
        void UpdateFarmSet(IISSiteDetails iisSiteDetails, Farmset farmset);
        void SetDSCGEEndpoints(IISSiteDetails iisSiteDetails, string serverUrl);
        void RemoveDSCGEEndpoints(IISSiteDetails iisSiteDetails);
        void SetReceiverX1NativeEndpoints(long siteId, string storeVirtualPath, string x1ReceiverVirtualPath);
        void RemoveReceiverX1NativeEndpoints(IISSiteDetails iisSiteDetails);
        void SetStoreAuthentication(IISSiteDetails storeSiteDetails, IISSiteDetails authSiteDetails);
        bool GetHasUserMappings(IISSiteDetails iisSiteDetails);
        void ConfigureKerberosDelegation(IISSiteDetails iisSiteDetails, bool isEnabled);
        void SetSpecialFolderRedirection(IISSiteDetails iisSiteDetails, bool isEnabled);
        void SetLockedDownStore(IISSiteDetails iisSiteDetails, bool isMandatory);
        string GetDefaultIisSiteUrl(IISSiteDetails iisSiteDetails);
        void SetDefaultIisSiteUrl(IISSiteDetails iisSiteDetails, string destinationUrl);
        void SetFarmsWithNullOptimalGateway(IISSiteDetails iisSiteDetails, List<string> farms, List<string> zones);
        void SetAllFarmsWithNullOptimalGateway(IISSiteDetails iisSiteDetails);
    }
}
