/*
 * Drives the user-to-farm mapping wizard. The constructor builds one
 * UserFarmMappingWizardViewModel from the controller list, the aggregation settings, the
 * Everyone-mapping flag and the message box provider. The overrides then hand
 * PluggableWizardControllerBase its two content pages, its creating view model and its error view
 * model, all taken from that single view model.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.UserFarmMapping;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings.Wizard
{
    public class UserFarmMappingWizardController : PluggableWizardControllerBase
    {
        public UserFarmMappingWizardController(IList<FarmViewModel> controllers, IEnumerable<string> aggregatedControllers, string aggregationGroupName, bool loadBalanceAggregatedControllers, bool aggregatedControllersAreIdentical, bool hasEveryoneMapping, Admin.Presentation.Dialogs.CustomMessageBox.ISimpleMessageBoxProvider messageBoxProvider)
        {
            ViewModel = new UserFarmMappingWizardViewModel(controllers, aggregatedControllers, aggregationGroupName, loadBalanceAggregatedControllers, aggregatedControllersAreIdentical, hasEveryoneMapping, messageBoxProvider);
        }

        public UserFarmMappingWizardViewModel UserFarmMappingWizardViewModel
        {
            // The cast succeeds because the constructor assigns a UserFarmMappingWizardViewModel
            // to ViewModel.
            get { return (UserFarmMappingWizardViewModel)ViewModel; }
        }

        protected override IList<WizardPageBase> GetPluggableContentPages()
        {
            // The pages are listed with user mapping first and controller assignment second. Each
            // wraps a page view model owned by the wizard view model, so both pages edit the same
            // mapping object.
            IList<WizardPageBase> pages = new List<WizardPageBase>
            {
                new UserMappingPage(this.UserFarmMappingWizardViewModel.UserMappingPageViewModel),
                new AssignControllersPage(this.UserFarmMappingWizardViewModel.AssignControllersPageViewModel)
            };

            return pages;
        }

        protected override CreatingViewModel GetPluggableCreatingViewModel()
        {
            return this.UserFarmMappingWizardViewModel.Creating;
        }

        protected override ErrorViewModel GetErrorViewModel()
        {
            return this.UserFarmMappingWizardViewModel.Error;
        }
    }
}
