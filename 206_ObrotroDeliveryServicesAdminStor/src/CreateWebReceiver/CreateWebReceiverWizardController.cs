using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver.Controls;
using Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.SetReceiverExperience;
using Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.SpecifyAuthMethods;
using Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver
{
    /// <summary>
    /// Wizard that adds a Receiver for Web site to a store: getting started, the site's URL, the
    /// experience and (for a store that isn't anonymous) the sign-in methods; the creating step
    /// creates the site and the summary shows it.
    /// </summary>
    public class CreateWebReceiverWizardController : PluggableWizardControllerBase
    {
        private readonly StoreSiteSummary storeSummary;
        private WizardPageGettingStartedViewModel gettingStarted;

        public CreateWebReceiverWizardController(StoreSiteSummary storeSummary)
        {
            this.storeSummary = storeSummary;
        }

        private CreateWebReceiverViewModel CreateWebReceiverViewModel
        {
            get { return ViewModel as CreateWebReceiverViewModel; }
        }

        protected override void InitializePluggableWizard()
        {
            var viewModel = new CreateWebReceiverViewModel { ServiceLocation = new WebReceiverServiceLocationViewModel() };
            viewModel.SiteUrl = new SiteUrlViewModel(viewModel.ServiceLocation, storeSummary.IISSiteDetails.FriendlyName);
            viewModel.ReceiverExperienceViewModel = new SetReceiverExperienceViewModel();
            viewModel.ReceiverExperienceViewModel.SetSiteSummaries(storeSummary, null);
            viewModel.AuthMethods = new SpecifyAuthMethodsViewModel();
            viewModel.AuthMethods.SetSiteSummaries(storeSummary, null);
            viewModel.Creating = new CreatingWebReceiverViewModel(viewModel, storeSummary);
            viewModel.Summary = new WebReceiverSummaryViewModel((CreatingWebReceiverViewModel)viewModel.Creating);
            viewModel.Error = new ErrorViewModel();
            gettingStarted = new WizardPageGettingStartedViewModel(Resources.WizardPageGettingStartedWebReceiver_Description);
            ViewModel = viewModel;
        }

        protected override IList<WizardPageBase> GetPluggableContentPages()
        {
            var pages = new List<WizardPageBase>
            {
                new WizardPageGettingStarted(gettingStarted),
                new WizardPageSiteUrl(CreateWebReceiverViewModel.SiteUrl),
                new WizardPageReceiverExperience(CreateWebReceiverViewModel.ReceiverExperienceViewModel)
            };
            if (!storeSummary.IsAnonymous)
            {
                pages.Add(new SpecifyAuthMethodsPage(CreateWebReceiverViewModel.AuthMethods));
            }

            return pages;
        }

        protected override ReviewSettingsViewModelBase GetPluggableReviewSettingsViewModel()
        {
            return null;
        }

        protected override CreatingViewModel GetPluggableCreatingViewModel()
        {
            return ViewModel.Creating;
        }

        protected override SummaryViewModelBase GetPluggableSummaryViewModel()
        {
            return ViewModel.Summary;
        }

        protected override WizardPageBase GetSummaryPage()
        {
            return new WizardPageWebReceiverSummary(ViewModel.Summary);
        }

        protected override ErrorViewModel GetErrorViewModel()
        {
            return ViewModel.Error;
        }
    }
}
