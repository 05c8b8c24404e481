/*
 * Drives the gateway-import wizard. It creates the root view model for the chosen gateway and
 * attaches the progress and summary view models to it. It then gives the base wizard the three
 * content pages in order: auth type, STA resolver and pre-import review. The pages and the
 * progress and summary models are all read from that one view model, so the constructor must set
 * ViewModel before any overridden getter runs. Both initialize hooks do nothing.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.AuthTypeSelection;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.PreImportReview;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;

namespace Obrotro.DeliveryServices.Admin.Stores.ImportGatewayConfig
{
    class ImportGatewayConfigWizardController : PluggableWizardControllerBase
    {
        public ImportGatewayConfigWizardController(NetScalerConfigurationDocument netDoc, int gatewayIndex)
        {
            // ViewModel is typed as the base class, so the next lines cast it back. Creating and
            // Summary receive the same instance that the pages later read.
            ViewModel = new ImportGatewayConfigViewModel(netDoc, gatewayIndex);
            // Initialize the progress page of the wizard.
            ViewModel.Creating = new ImportingGatewayConfigViewModel((ImportGatewayConfigViewModel) ViewModel);
            // Initialize the summary page at the end of the wizard.
            ViewModel.Summary = new ImportGatewaySummaryViewModel((ImportGatewayConfigViewModel)ViewModel);
        }

        public ImportGatewayConfigViewModel ImportGatewayConfigViewModel
        {
            get
            {
                // Because this uses as, a ViewModel of any other type yields null here.
                return ViewModel as ImportGatewayConfigViewModel;
            }
        }

        protected override void InitializePluggableController()
        {
        }

        protected override void InitializePluggableWizard()
        {
        }

        protected override IList<WizardPageBase> GetPluggableContentPages()
        {
            // The list order is the order in which the user walks the pages. Each page is bound to
            // the child view model made in the root view model's constructor, not to a new one.
            IList<WizardPageBase> pages = new List<WizardPageBase>
                                   {
                                       new AuthTypeSelectionPage(this.ImportGatewayConfigViewModel.AuthTypeVM),
                                       new STAResolverPage(this.ImportGatewayConfigViewModel.StaResolverVM),
                                       new PreImportReviewPage(this.ImportGatewayConfigViewModel.PreImportReviewVM)
                                   };
            return pages;
        }

        protected override CreatingViewModel GetPluggableCreatingViewModel()
        {
            Logger.TraceInfo("GetPluggableCreatingViewModel called");
            // Returns the instance set in the constructor, so repeated calls give the same object.
            return ViewModel.Creating;
        }

        protected override SummaryViewModelBase GetPluggableSummaryViewModel()
        {
            Logger.TraceInfo("GetPluggableSummaryViewModel called");
            return ViewModel.Summary;
        }

    }

}
