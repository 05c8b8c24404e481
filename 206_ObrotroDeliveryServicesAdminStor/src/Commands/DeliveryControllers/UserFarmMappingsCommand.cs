/*
 * Edits the user-farm mappings of the manage-delivery-controllers dialog in a child dialog.
 * Execute seeds the child with a clone of the current mappings and a read-only wrapper over the
 * delivery controllers. The mappings are read back, and UserMappingsChanged is set, only when the
 * user clicks OK and the child does not report IsTooComplex.
 */
using System.Collections.ObjectModel;

using System.Windows.Forms;

using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageDeliveryControllers;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings;
using Axe = Obrotro.DeliveryServices.Admin.Stores.Properties;


namespace Obrotro.DeliveryServices.Admin.Stores.Commands.DeliveryControllers
{
    public class UserFarmMappingsCommand : CommandBase<ManageDeliveryControllersDialogViewModel>
    {
        public UserFarmMappingsCommand(ManageDeliveryControllersDialogViewModel viewModel)
            : base(viewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            using (var dlgUserFarmMappings = new MMCDialogHost<UserFarmMappingsDialog, UserFarmMappingsDialogViewModel>())
            {
                dlgUserFarmMappings.ViewModel.WindowTitle = Axe.Resources.UserFarmMappingsDialog_Title;
                dlgUserFarmMappings.ViewModel.Description = Axe.Resources.UserFarmMappingsDialog_Description;

                // ReadOnlyCollection wraps the controller list, so the dialog cannot add or remove
                // controllers through that wrapper. The clone means the dialog does not work on
                // the UserMappings object itself.
                dlgUserFarmMappings.ViewModel.InitializeDialog(ViewModel.UserMappings.Clone(), new ReadOnlyCollection<FarmViewModel>(ViewModel.DeliveryControllersViewModel.DeliveryControllers));

                // If IsTooComplex is true, an OK is handled like a cancel and the current mappings
                // are kept.
                if (dlgUserFarmMappings.ShowDialog() == DialogResult.OK && !dlgUserFarmMappings.ViewModel.IsTooComplex)
                {
                    ViewModel.UserMappings = dlgUserFarmMappings.ViewModel.GetUserFarmMappings();
                    ViewModel.UserMappingsChanged = true;
                }
            }
        }
    }
}
