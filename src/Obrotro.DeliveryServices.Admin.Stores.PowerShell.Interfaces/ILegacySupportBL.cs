// The admin console's legacy (PNA) support operations for stores (implemented by LegacySupportBL, 142).
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces
{
    public interface ILegacySupportBL
    {
        void EnablePnaSupport(IISSiteDetails storeSiteDetails, bool allowUserPasswordChange, bool isAnonymous);
        void DisablePnaSupport(IISSiteDetails storeSiteDetails);
        void ClearDefaultPnaStore(long siteId);
        void SetDefaultPnaStore(long siteId, string pnaConfigFileUrl);
        string GetDefaultPnaConfigUrl(long siteId);
        void SetPasswordChangeOptionForPnaStoresUsingAuthService(IISSiteDetails authSiteDetails, bool allowUserPasswordChange);
    }
}
