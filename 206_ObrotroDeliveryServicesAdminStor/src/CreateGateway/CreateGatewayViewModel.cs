/*
 * Builds the view model for a wizard that creates a gateway, wiring one gateway DTO into the
 * general settings, secure ticket authority, authentication, creating and summary page view
 * models. The DTO's usage is forced before any page model is built, and the names of existing
 * gateways are handed to the general settings page. Page models are stored and fetched through the
 * base class's named GetViewModel and SetViewModel calls. The created gateway is read back from
 * the creating page once it exists.
 */
using System.Linq;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Stores.Controllers;

using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateGateway
{
    public class CreateGatewayViewModel : WizardViewModelBase
    {
        public CreateGatewayViewModel(ExtendedGatewayDTO gatewayDTO)
        {
            // Set first, so every page model constructed below receives a DTO already marked for
            // authentication plus HDX routing.
            gatewayDTO.GatewayUsage = NetscalerUsage.Authentication_and_HDX_routing;

            //Initialize the GeneralSettingsViewModel
            GeneralSettingsVM = new GeneralSettingsViewModel(gatewayDTO);
            // A null result leaves GatewayNamesInUse unset rather than failing; otherwise each
            // existing gateway's Name is copied into the list.
            List<ExtendedGatewayDTO> gws = StoresController.GetGateways(true);
            if (gws != null)
                GeneralSettingsVM.GatewayNamesInUse = gws.Select(elem => elem.Name).ToList();

            //Initialize the SecureTicketAuthorityViewModel
            SecureTicketAuthorityVM = new SecureTicketAuthorityViewModel(gatewayDTO);
            AuthenticationSettingsVM = new AuthenticationSettingsViewModel(gatewayDTO);
     

            Error = new ErrorViewModel();
            // The creating page gets the secure ticket authority model as well as the DTO, so that
            // property must be assigned above this line.
            Creating = new CreatingGatewayViewModel(gatewayDTO, this.SecureTicketAuthorityVM);
            Summary = new GatewaySummaryViewModel(gatewayDTO);
        }


        public Obrotro.DeliveryServices.Admin.RoamingModel.DTO.ExtendedGatewayDTO Gateway
        {
           get
           {
               // Returns null while no creating page is set; the cast expects Creating to hold a
               // CreatingGatewayViewModel.
               var creatingvm = (CreatingGatewayViewModel)Creating;
               if (creatingvm == null)
                   return null;
               return creatingvm.Gateway;
           }
        }

        /// <summary>
        /// General settings viewmodel
        /// </summary>
        public GeneralSettingsViewModel GeneralSettingsVM
        {
            get
            {
                return GetViewModel<GeneralSettingsViewModel>("GeneralSettingsVM");
            }
            private set
            {
                SetViewModel("GeneralSettingsVM", value);
            }
        }

        /// <summary>
        /// Secure Ticket Authority viewmodel
        /// </summary>
        public SecureTicketAuthorityViewModel SecureTicketAuthorityVM
        {
            get
            {
                return GetViewModel<SecureTicketAuthorityViewModel>("SecureTicketAuthorityVM");
            }
            private set
            {
                SetViewModel("SecureTicketAuthorityVM", value);
            }
        }

        /// <summary>
        /// Authentication Setting viewmodel
        /// </summary>
        public AuthenticationSettingsViewModel AuthenticationSettingsVM
        {
            get
            {
                return GetViewModel<AuthenticationSettingsViewModel>("AuthenticationSettingsVM");
            }
            private set
            {
                SetViewModel("AuthenticationSettingsVM", value);
            }
        }

    }
}
