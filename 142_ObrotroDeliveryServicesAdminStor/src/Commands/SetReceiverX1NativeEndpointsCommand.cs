/*
 * Wires a store's endpoints through "Set-DSUnifiedExperienceEndpointsForStore", taking the site id
 * and both virtual paths as raw values.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class SetReceiverX1NativeEndpointsCommand : PowerShellCommandNoResultBase
    {
        public SetReceiverX1NativeEndpointsCommand(long siteId, string storeVirtualPath, string x1ReceiverVirtualPath)
        {
            CommandText = "Set-DSUnifiedExperienceEndpointsForStore";
            Parameters.Add("SiteId", siteId);
            Parameters.Add("VirtualPath", storeVirtualPath);
            // x1ReceiverVirtualPath is sent under the key "ReceiverForWebVirtualPath", and the
            // command text also differs from the class name.
            Parameters.Add("ReceiverForWebVirtualPath", x1ReceiverVirtualPath);
        }
    }
}
