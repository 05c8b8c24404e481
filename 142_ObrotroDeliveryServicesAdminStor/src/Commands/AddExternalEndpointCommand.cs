/*
 * Builds the Add-DSStoreExternalEndpoint call, which registers one external endpoint on a store
 * service named by IIS site id and virtual path. Because it uses the no-result base, nothing is
 * read back.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class AddExternalEndpointCommand : PowerShellCommandNoResultBase
    {
        #region Constructors
        public AddExternalEndpointCommand(IISSiteDetails iisSiteDetails, Endpoint endpoint)
        {
            CommandText = "Add-DSStoreExternalEndpoint";
            Parameters.Add("StoreServiceSiteId", iisSiteDetails.Id);
            Parameters.Add("StoreServiceVirtualPath", iisSiteDetails.VirtualPath);
            Parameters.Add("Id", endpoint.Id);
            Parameters.Add("Url", endpoint.Url);
            // Capabilities is sent only when the list exists. An empty list still goes as an empty
            // array.
            if (endpoint.Capabilities != null)
            {
                Parameters.Add("Capabilities", endpoint.Capabilities.ToArray());
            }
        }
        #endregion
    }
}
