/*
 * Sets up Remove-DSUnifiedExperienceEndpointsForStore for the store at the given IIS site id and
 * virtual path. The cmdlet's output is not read.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class RemoveReceiverX1NativeEndpointsCommand : PowerShellCommandNoResultBase
    {
        #region Constructors

        public RemoveReceiverX1NativeEndpointsCommand(IISSiteDetails iisSiteDetails)
        {
            CommandText = "Remove-DSUnifiedExperienceEndpointsForStore";
            // Plain SiteId and VirtualPath names are used here, not the StoreService-prefixed ones
            // of the endpoint commands.
            Parameters.Add("SiteId", iisSiteDetails.Id);
            Parameters.Add("VirtualPath", iisSiteDetails.VirtualPath);
        }
        #endregion
    }
}
