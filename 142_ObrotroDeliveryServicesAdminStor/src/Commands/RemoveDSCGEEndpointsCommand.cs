/*
 * Sets up the Remove-DSCGEEndpoints call for a store service. The service's IIS site id and
 * virtual path are passed under the StoreService-prefixed names, and because it uses the no-result
 * base, no output is read.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class RemoveDSCGEEndpointsCommand : PowerShellCommandNoResultBase
    {
        #region Constructors

        public RemoveDSCGEEndpointsCommand(IISSiteDetails iisSiteDetails)
        {
            CommandText = "Remove-DSCGEEndpoints";
            Parameters.Add("StoreServiceSiteId", iisSiteDetails.Id);
            Parameters.Add("StoreServiceVirtualPath", iisSiteDetails.VirtualPath);
        }
        #endregion
    }
}
