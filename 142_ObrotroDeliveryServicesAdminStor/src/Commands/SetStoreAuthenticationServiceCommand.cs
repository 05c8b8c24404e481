/*
 * Links a store service to an authentication service through "Set-DSStoreAuthenticationService".
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class SetStoreAuthenticationServiceCommand : PowerShellCommandNoResultBase
    {
        public SetStoreAuthenticationServiceCommand(IISSiteDetails storeSiteDetails, IISSiteDetails authSiteDetails)
        {
            CommandText = "Set-DSStoreAuthenticationService";
            // SiteId comes from the store only; authSiteDetails contributes just its VirtualPath,
            // and its Id is never sent.
            Parameters.Add("SiteId", storeSiteDetails.Id);
            Parameters.Add("StoreServiceVirtualPath", storeSiteDetails.VirtualPath);
            Parameters.Add("AuthServiceVirtualPath", authSiteDetails.VirtualPath);
        }
    }
}
