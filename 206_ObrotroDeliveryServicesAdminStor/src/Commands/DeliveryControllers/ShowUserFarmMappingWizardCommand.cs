/*
 * Opens the user-farm mapping wizard from the mappings dialog. It forwards to the
 * AddUserMappingCommand of that dialog's user mappings control view model, so both entry points
 * use one add flow.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands.DeliveryControllers
{
    public class ShowUserFarmMappingWizardCommand : CommandBase<UserFarmMappingsDialogViewModel>
    {
        public ShowUserFarmMappingWizardCommand(UserFarmMappingsDialogViewModel viewModel)
            : base(viewModel)
        {
            // Stores the view model a second time under its own name, and Execute reads it through
            // this property.
            ControlViewModel = viewModel;
        }

        private UserFarmMappingsDialogViewModel ControlViewModel { get; set; }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            // Null is passed as the command parameter.
            ControlViewModel.UserMappingsControlViewModel.AddUserMappingCommand.Execute(null);
        }
    }
}
