/*
 * Sets a store service's endpoints through "Set-DSCGEEndpoints", passing the store's site id and
 * virtual path with serverUrl as AppControllerUrl.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class SetDSCGEEndpointsCommand : PowerShellCommandNoResultBase
    {
        public SetDSCGEEndpointsCommand(IISSiteDetails iisSiteDetails, string serverUrl)
        {
            // CommandText is assigned in the constructor here, instead of being a fixed getter as
            // in the classes implementing IPowerShellCommand directly.
            CommandText = "Set-DSCGEEndpoints";
            Parameters.Add("StoreServiceSiteId", iisSiteDetails.Id);
            Parameters.Add("StoreServiceVirtualPath", iisSiteDetails.VirtualPath);
            Parameters.Add("AppControllerUrl", serverUrl);
        }
    }
}
