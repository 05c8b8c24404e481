namespace Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings.Wizard
{
    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

    /// <summary>
    /// The view model used by the Creating page.
    /// </summary>
    public class CreatingUserFarmMappingViewModel : CreatingViewModel
    {
        /// <summary>
        /// Initializes a new instance of the CreatingUserFarmMappingViewModel class.
        /// </summary>
        /// <param name="wizardViewModel">The wizard view model to use.</param>
        public CreatingUserFarmMappingViewModel(UserFarmMappingWizardViewModel wizardViewModel)
        {
            UserFarmMappingWizardViewModel = wizardViewModel;
        }

        /// <summary>
        /// Gets the wizard view model.
        /// </summary>
        public UserFarmMappingWizardViewModel UserFarmMappingWizardViewModel { get; private set; }

        /// <summary>
        /// Creates the object.
        /// </summary>
        public override void OnShow()
        {
            // A mapping with no group members is given "Everyone" by default, so the created
            // mapping always applies to at least one group.
            if (UserFarmMappingWizardViewModel.Mapping.GroupMembers.Count == 0)
            {
                UserFarmMappingWizardViewModel.Mapping.GroupMembers["Everyone"] = "everyone";
            }

            CreatedObject = UserFarmMappingWizardViewModel.Mapping;
            // No work is done on this page; showing it hands over the mapping and signals
            // completion at once.
            RaiseCompleted();
        }
    }
}
