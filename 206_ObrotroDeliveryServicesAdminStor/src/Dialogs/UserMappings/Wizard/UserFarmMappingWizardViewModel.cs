/*
 * Builds the state for the user-to-farm mapping wizard. A single UserFarmMappingViewModel over a
 * new UserFarmMapping is shared by the user-mapping page and the controller-assignment page. The
 * creating view model receives this whole wizard view model.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Stores.Model.UserFarmMapping;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.StoreFront.Model.Store;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings.Wizard
{
    public class UserFarmMappingWizardViewModel : WizardViewModelBase
    {
        public UserFarmMappingWizardViewModel(IList<FarmViewModel> allControllers, IEnumerable<string> aggregatedControllers, string aggregationGroupName, bool loadBalanceAggregatedControllers, bool aggregatedControllersAreIdentical, bool hasEveryoneMapping, Admin.Presentation.Dialogs.CustomMessageBox.ISimpleMessageBoxProvider messageBoxProvider) : base()
        {
            Mapping = new UserFarmMappingViewModel(new UserFarmMapping());

            // When no Everyone mapping exists yet, the new mapping is seeded with the Everyone
            // group under the key "Everyone" and the value "everyone". When one is present, this
            // step is skipped.
            if (!hasEveryoneMapping)
            {
                Mapping.GroupMembers["Everyone"] = "everyone";
                
            }

            // The page view models are created after the Everyone entry is added, so they see the
            // mapping already seeded.
            UserMappingPageViewModel = new UserMappingPageViewModel(Mapping, hasEveryoneMapping, messageBoxProvider);
            AssignControllersPageViewModel = new AssignControllersPageViewModel(Mapping, allControllers, aggregatedControllers, aggregationGroupName, loadBalanceAggregatedControllers, aggregatedControllersAreIdentical);

            Creating = new CreatingUserFarmMappingViewModel(this);
        }

        public UserFarmMappingViewModel Mapping { get; private set; }

        public UserMappingPageViewModel UserMappingPageViewModel { get; private set; }

        public AssignControllersPageViewModel AssignControllersPageViewModel { get; private set; }
    }
}
