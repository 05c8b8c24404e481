/*
 * Builds the page sequence and view models for the create-store wizard on top of
 * PluggableWizardControllerBase. InitializePluggableWizard resolves a CreateStoreViewModel from
 * the container and fills in every child view model. The page, review, creating, summary and error
 * getters then hand out those children, so they depend on InitializePluggableWizard having run
 * first. Changes to a few properties on the store location, remote access and shared
 * authentication view models, and to the selected gateways, are republished as a
 * StoreCreationDetailsEvent carrying the whole CreateStoreViewModel. The auth-methods,
 * remote-access and XML-service page view models subscribe to that event to update their
 * visibility and authentication choices.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.SnapIn;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.Controls;
using Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver;
using Obrotro.DeliveryServices.Admin.Stores.CreateWebReceiver.ViewModels;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore
{
    public class CreateStoreWizardController : PluggableWizardControllerBase
    {
        /// <summary>
        /// Typed view of the base ViewModel through an "as" cast, so it yields null if ViewModel
        /// holds any other type; GetViewModel stores a CreateStoreViewModel there during
        /// initialization.
        /// </summary>
        private CreateStoreViewModel CreateStoreViewModel
        {
            get
            {
                return ViewModel as CreateStoreViewModel;
            }
        }

        /// <summary>
        /// GetViewModel reads this flag when it builds the auth-methods page view model, so it has
        /// to be set before InitializePluggableWizard for that page to see it;
        /// GetPluggableContentPages reads it again to decide on the leading dummy page.
        /// </summary>
        internal bool ShowWizardOnConsoleModeChange { get; set; }

        protected override void InitializePluggableWizard()
        {
            Logger.TraceInfo("CreateStoreWizardController.InitializePluggableWizard");
            ViewModel = GetViewModel();
        }

        protected override IList<WizardPageBase> GetPluggableContentPages()
        {
            var pages = new List<WizardPageBase>();

            // The dummy page is already marked completed and is titled with the host display name,
            // so it appears as a finished step ahead of the store pages.
            if (ShowWizardOnConsoleModeChange)
            {
                var ftu = new WizardPageDummy("FTUDummyPageId")
                {
                    DataContext = new WizardPageDummyViewModel(Resources.WizardExtensionPageHostName_DisplayName)
                    {
                        IsCompletedPage = true,
                    }
                };

                pages.Add(ftu);
            }

            // The order of the Add calls is the page order: getting started, store name, delivery
            // controllers, remote access, auth methods, the optional XML service page, then XenApp
            // services.
            pages.Add(new WizardPageGettingStarted(CreateStoreViewModel.GettingStarted));
            pages.Add(new WizardPageStoreName(CreateStoreViewModel.ServiceLocation));
            pages.Add(new WizardPageDeliveryControllers(CreateStoreViewModel.DeliveryController));
            pages.Add(new WizardPageRemoteAccess(CreateStoreViewModel.RemoteAccess));
            pages.Add(new WizardPageAuthMethods(CreateStoreViewModel.AuthMethods));

            //The XML Service page is added only when the host is not domain joined
            if (!AdminConsoleSnapIn.IsDomainJoinedHost)
            {
                pages.Add(new WizardPageXMLService(CreateStoreViewModel.XMLService));
            }

            pages.Add(new WizardPageXenAppServices(CreateStoreViewModel.XenAppServices));

            return pages;
        }

        protected override ReviewSettingsViewModelBase GetPluggableReviewSettingsViewModel()
        {
            return ViewModel.ReviewSettings;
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
            // The summary page wraps the same StoreSummaryViewModel that
            // GetPluggableSummaryViewModel returns.
            return new WizardPageStoreSummary(CreateStoreViewModel.Summary);
        }

        protected override ErrorViewModel GetErrorViewModel()
        {
            return ViewModel.Error;
        }

        private CreateStoreViewModel GetViewModel()
        {
            var viewModel = IoC.Resolve<CreateStoreViewModel>();

            viewModel.GettingStarted = new WizardPageGettingStartedViewModel(Resources.WizardPageGettingStarted_Description);

            viewModel.ServiceLocation = new StoreServiceLocationViewModel();
            // One handler serves the store location, remote access and shared authentication view
            // models; OnStoreCreationPropertyChanged filters by property name, whichever of them
            // raised it.
            viewModel.ServiceLocation.PropertyChanged += OnStoreCreationPropertyChanged;

            viewModel.CreateWebReceiverViewModel = new CreateWebReceiverViewModel(){ServiceLocation = new WebReceiverServiceLocationViewModel()};

            viewModel.XenAppServices = new WizardPageXenAppServicesViewModel();

            viewModel.RemoteAccess = new WizardPageRemoteAccessViewModel();
            viewModel.RemoteAccess.RemoteAccessViewModel.PropertyChanged += OnStoreCreationPropertyChanged;
            viewModel.RemoteAccess.RemoteAccessViewModel.SelectedGatewaysListChanged += OnGatewaysSelectionChanged;

            viewModel.AuthMethods = new WizardPageAuthMethodsViewModel(ShowWizardOnConsoleModeChange);
            viewModel.AuthMethods.SharedAuthenticationViewModel.PropertyChanged += OnStoreCreationPropertyChanged;

            viewModel.DeliveryController = new WizardPageDeliveryControllersViewModel();
            // The XML service page receives the delivery-controllers page view model so it can
            // copy its controllers on first show, so DeliveryController has to be built before
            // this line.
            viewModel.XMLService = new WizardPageXMLServiceViewModel(viewModel.DeliveryController);
            viewModel.Error = new ErrorViewModel();
            // Creating and Summary receive the whole view model, so they are built last, after
            // every child they might read has been assigned.
            viewModel.Creating = new CreatingStoreViewModel(viewModel);
            viewModel.Summary = new StoreSummaryViewModel(viewModel);

            return viewModel;
        }

        private void OnGatewaysSelectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaiseStoreCreationDetailsChangedEvent();
        }

        /// <summary>
        /// Only these five property names cause a publish; any other change is ignored. For
        /// example, a change to FriendlyName on the store location publishes the event, and so does
        /// a change to IsSharedAuth on the shared authentication view model.
        /// </summary>
        private void OnStoreCreationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsAnonymousStore"
                || e.PropertyName == "FriendlyName"
                || e.PropertyName == "IsRemoteAccessEnabled"
                || e.PropertyName == "IsSharedAuth"
                || e.PropertyName == "SelectedAuthenticationSummary")
            {
                RaiseStoreCreationDetailsChangedEvent();
            }
        }

        private void RaiseStoreCreationDetailsChangedEvent()
        {
            // The aggregator is resolved on every publish. Each subscriber gets the same
            // CreateStoreViewModel instance the wizard is editing, so it reads live values rather
            // than a copy.
            var eventAggregator = IoC.Resolve<Microsoft.Practices.Composite.Events.IEventAggregator>();
            eventAggregator.GetEvent<Events.StoreCreationDetailsEvent>().Publish(new Events.StoreCreationDetailsEventArgs(CreateStoreViewModel));
        }
    }
}
