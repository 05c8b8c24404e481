/*
 * Sets up Remove-DSStoreExternalEndpoint to delete one external endpoint, chosen by its Id, from
 * the store service at the given IIS site and virtual path. No output is read.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Commands
{
    [Localizable(false)]
    public class RemoveExternalEndpointCommand : PowerShellCommandNoResultBase
    {
        #region Constructors

        public RemoveExternalEndpointCommand(IISSiteDetails iisSiteDetails, string endpointId)
        {
            CommandText = "Remove-DSStoreExternalEndpoint";
            Parameters.Add("StoreServiceSiteId", iisSiteDetails.Id);
            Parameters.Add("StoreServiceVirtualPath", iisSiteDetails.VirtualPath);
            // Only the endpoint id is sent, not the URL or capabilities that adding an endpoint
            // takes.
            Parameters.Add("Id", endpointId);
        }
        #endregion
    }
}
