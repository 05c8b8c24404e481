/*
 * Contract the actions resolve from the IoC container to read and change a site's GallaVik
 * settings, so they depend on the interface and not on GallaVikBL.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Model;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.BL
{
    /// <summary>
    /// Reads and writes GallaVik settings for sites through PowerShell.
    /// </summary>
    public interface IGallaVikBL
    {
        /// <summary>
        /// The implementation returns null when the site yields no data, and callers check for it.
        /// </summary>
        DataModel GetDataModel(IISSiteDetails iisSiteDetails);

        List<DataModel> GetSummaries();

        void SetPasswordRequired(IISSiteDetails iisSiteDetails, bool passwordRequired);

        void UpdateGateways(IISSiteDetails iisSiteDetails, List<RoamingModel.DTO.ExtendedGatewayDTO> gateways);
    }
}
