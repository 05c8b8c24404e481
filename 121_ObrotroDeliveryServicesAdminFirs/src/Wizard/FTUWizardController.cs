/*
 * Builds the first-time configuration wizard: one real input page, then placeholder pages naming
 * the remaining steps, along with a creating step and an error view. InitializePluggableWizard
 * must run before GetPluggableContentPages, because the page list reads PageViewModel from the
 * view model that method assigns. The creating view model's Errored event sets HasError, which
 * this class never resets.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Properties;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Wizard.Controls;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Wizard.Models;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.SnapIn;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;


namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Wizard
{
    public class FTUWizardController : PluggableWizardControllerBase
    {
        /// <summary>
        /// Returns null when ViewModel is not an FTUWizardViewModel, and the page list would then
        /// throw when it reads PageViewModel.
        /// </summary>
        private FTUWizardViewModel FTUViewModel
        {
            get { return this.ViewModel as FTUWizardViewModel; }
        }

        protected override void InitializePluggableController()
        {
        }

        protected override void InitializePluggableWizard()
        {
            var viewModel = new FTUWizardViewModel
            {
                PageViewModel = new FTUWizardPageViewModel(),
                Error = new ErrorViewModel()
            };

            // The creating view model is given the same wizard view model, so the deployment reads
            // its inputs from PageViewModel and writes failures into Error.
            viewModel.Creating = BuildCreatingViewModel(viewModel);
            viewModel.Creating.Errored += this.OnError;
            this.ViewModel = viewModel;
        }

        public bool HasError { get; set; }

        protected override IList<WizardPageBase> GetPluggableContentPages()
        {
            var page = new List<WizardPageBase>
                       {
                           new WizardPage(this.FTUViewModel.PageViewModel),
                           new WizardPageDummy("FTUDUmmyGettingStartedId")
                           {
                               DataContext = new WizardPageDummyViewModel(Resources.WizardPageGettingStarted_DisplayName),
                           },
                           new WizardPageDummy("FTUDummyStoreNameId")
                           {
                               DataContext = new WizardPageDummyViewModel(Resources.WizardPageStoreName_DisplayName),
                           },                           
                           new WizardPageDummy("FTUDummyDeliveryControllerId")
                           {
                               DataContext = new WizardPageDummyViewModel(Resources.WizardPageDeliveryControllers_DisplayName),
                           },
                           new WizardPageDummy("FTUDummyRemoteAccessId")
                           {
                               DataContext = new WizardPageDummyViewModel(Resources.WizardPageRemoteAccess_DisplayName),
                           },
                           new WizardPageDummy("FTUDummyAuthMethodsId")
                           {
                               DataContext = new WizardPageDummyViewModel(Resources.WizardPageAuthMethods_DisplayName),
                           }
                       };

            // The XML service placeholder is added only on hosts that are not domain-joined. The
            // list therefore has 9 pages on such hosts and 8 on domain-joined ones.
            if (!AdminConsoleSnapIn.IsDomainJoinedHost)
            {
                page.Add(new WizardPageDummy("FTUDummyXmlServiceId")
                {
                    DataContext = new WizardPageDummyViewModel(Resources.WizardPageXmlService_DisplayName),
                });
            }

            page.Add(new WizardPageDummy("FTUDummyXenAppServiceId")
            {
                DataContext = new WizardPageDummyViewModel(Resources.WizardPageXenAppServicesUrl_DisplayName)
            });

            page.Add(new WizardPageDummy("FTUDummySummaryId")
            {
                DataContext = new WizardPageDummyViewModel(Resources.WizardPageSummary_DisplayName),
            });

            return page;
        }

        protected override CreatingViewModel GetPluggableCreatingViewModel()
        {
            // Returns the instance created in InitializePluggableWizard, which is the one OnError
            // is subscribed to.
            return this.ViewModel.Creating;
        }

        protected override ErrorViewModel GetErrorViewModel()
        {
            return this.ViewModel.Error;
        }

        private void OnError(object sender, WizardErrorEventArgs args)
        {
            this.HasError = true;
        }

        private FTUWizardCreatingViewModel BuildCreatingViewModel(FTUWizardViewModel createViewModel)
        {
            return new FTUWizardCreatingViewModel(createViewModel);
        }
    }
}
