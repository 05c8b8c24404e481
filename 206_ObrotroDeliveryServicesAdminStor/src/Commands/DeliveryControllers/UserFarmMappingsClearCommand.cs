/*
 * Clears the user-farm mappings of the manage-delivery-controllers dialog after a warning prompt.
 * Execute shows an OK/Cancel warning through the view model's message box provider. Only on OK
 * does it replace UserMappings with a newly constructed UserFarmMappings and set
 * UserMappingsChanged.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageDeliveryControllers;
using Obrotro.StoreFront.Model.Store;
using Axe = Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands.DeliveryControllers
{
    public class UserFarmMappingsClearCommand : CommandBase<ManageDeliveryControllersDialogViewModel>
    {
        public UserFarmMappingsClearCommand(ManageDeliveryControllersDialogViewModel viewModel)
            : base(viewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            var result = ViewModel.MessageBoxProvider.Show(
                Axe.Resources.UserFarmMappingsClearCommand_MessageBox_Warning_Title,
                Axe.Resources.UserFarmMappingsClearCommand_MessageBox_Warning_Message,
                Axe.Resources.UserFarmMappingsClearCommand_MessageBox_Title,
                CustomMessageBoxButton.OKCancel, CustomMessageBoxIcon.Warning
                );

            if (result == CustomMessageBoxResult.OK)
            {
                // A new object replaces the old one rather than emptying it in place.
                ViewModel.UserMappings = new UserFarmMappings();
                // Set separately from the assignment so the view model records the mappings as
                // modified; a cancel leaves both values untouched.
                ViewModel.UserMappingsChanged = true;
            }
        }
    }
}
