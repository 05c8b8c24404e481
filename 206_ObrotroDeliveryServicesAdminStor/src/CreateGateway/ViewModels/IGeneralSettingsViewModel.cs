using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels
{
    public interface IGeneralSettingsViewModel
    {
        /// <summary>
        /// When selecting a subscription store as the service URL, this property determines whether we show the  "Basic authentication is required" checkbox.
        /// </summary>
        bool AGBasicPasswordRequired { get; }

        /// <summary>
        /// The data that we're configuring.
        /// </summary>
        ExtendedGatewayDTO GatewayDTO { get; }

        /// <summary>
        /// Used to fill in a list box of in-use gateway names to help users create unique names
        /// </summary>
        List<string> GatewayNamesInUse { get; set; }

        /// <summary>
        /// Whether the deployment mode may still be changed while configuring this gateway.
        /// </summary>
        bool CanChangeDeploymentMode { get; }
    }
}
