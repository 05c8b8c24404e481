/*
 * Describes a single call to the Set-DSLockedDownStoreAccount cmdlet. The constructor sets the
 * command text, then adds the store site id, the virtual path and the locked-down flag under named
 * parameters that must match the cmdlet's own.
 */
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Powershell.Commands
{
    [Localizable(false)]
    public class SetLockedDownStoreAccount : PowerShellCommandNoResultBase
    {
        public SetLockedDownStoreAccount(long storeSiteId, string storeVirtualPath, bool isLockedDown)
        {
            this.CommandText = "Set-DSLockedDownStoreAccount";
            this.Parameters.Add("StoreSiteId", storeSiteId);
            this.Parameters.Add("StoreVirtualPath", storeVirtualPath);
            this.Parameters.Add("IsLockedDown", isLockedDown);
        }
    }
}
