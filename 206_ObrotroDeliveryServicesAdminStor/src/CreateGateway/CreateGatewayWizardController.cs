/*
 * Sets up the gateway-creation wizard around one CreateGatewayViewModel, which the constructor
 * builds over a new, empty ExtendedGatewayDTO. The base wizard controller gets three things from
 * that single view model: the content pages, the creating view model, and the summary and error
 * view models. Every page and state object is read through the CreateGatewayViewModel property, so
 * the constructor must have run before any getter is called.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateGateway
{
    public class CreateGatewayWizardController : PluggableWizardControllerBase
    {
        public CreateGatewayWizardController()
        {
            // The view model must be assigned here. Every override below reads it through
            // CreateGatewayViewModel.
            ViewModel = new CreateGatewayViewModel(new ExtendedGatewayDTO());
        }

        public CreateGatewayViewModel CreateGatewayViewModel
        {
            get
            {
                // The `as` cast gives null if ViewModel holds some other type. In that case each
                // getter below throws a NullReferenceException when it dereferences the result.
                return ViewModel as CreateGatewayViewModel;
            }
        }

        protected override void InitializePluggableController()
        {
            return;
        }

        protected override void InitializePluggableWizard()
        {
            return;
        }

        protected override IList<WizardPageBase> GetPluggableContentPages()
        {
            // Pages are passed to the base controller in this list order: general settings, Secure
            // Ticket Authority, then authentication settings. Each page is built over its matching
            // child view model.
            IList<WizardPageBase> pages = new List<WizardPageBase>
                                                  {
                                                      new GeneralSettingsPage(CreateGatewayViewModel.GeneralSettingsVM),
                                                      new SecureTicketAuthorityPage(CreateGatewayViewModel.SecureTicketAuthorityVM),
                                                      new AuthenticationSettingsPage(CreateGatewayViewModel.AuthenticationSettingsVM)
                                                  };
            return pages;
        }

        protected override ReviewSettingsViewModelBase GetPluggableReviewSettingsViewModel()
        {
            // No review-settings view model is supplied, so the base class receives null for it.
            return null;
        }

        protected override CreatingViewModel GetPluggableCreatingViewModel()
        {
            return CreateGatewayViewModel.Creating;
        }

        protected override SummaryViewModelBase GetPluggableSummaryViewModel()
        {
            return CreateGatewayViewModel.Summary;
        }

        protected override ErrorViewModel GetErrorViewModel()
        {
            return CreateGatewayViewModel.Error;
        }
    }
}
