/*
 * Adds a delivery controller to the DeliveryControllersViewModel list through a modal farm edit
 * dialog. The command is always enabled. Execute seeds the dialog with a suggested name and a
 * snapshot of the current list. Only when the user confirms with OK does it append the dialog's
 * farm view model and make it the selection.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Wing.Common.Controls;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;
using System.Linq;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Commands
{
    public class AddDeliveryControllerCommand : Presentation.Commands.CommandBase<DeliveryControllersViewModel>
    {
        #region Construction

        public AddDeliveryControllerCommand(DeliveryControllersViewModel viewModel)
            : base(viewModel) {}

        #endregion

        #region Command Implementation

        public override bool CanExecute(object parameter) {
            return true;
        }

        public override void Execute(object parameter) {
            // The using block disposes the dialog host once the modal dialog has closed, whether
            // the user confirmed or cancelled.
            using (var dialog = new MMCDialogHost<EditServerFarmFormControl, EditServerFarmViewModel>())
            {
                dialog.ViewModel.WindowTitle = Resources.ManageServerFarms_AddDialogTitle;

                var deliveryController = ViewModel.SuggestDeliveryControllerName();
                // ToList() gives the dialog its own list, so adding or removing entries in that
                // snapshot cannot change ViewModel.DeliveryControllers before OK.
                dialog.ViewModel.InitializeDialog(ViewModel.DeliveryControllers.ToList(), deliveryController, ViewModel.IsForAuthService);
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    ViewModel.DeliveryControllers.Add(dialog.ViewModel.FarmViewModel);
                    // The instance just added becomes the selection, so the selection refers to an
                    // item that is actually in the list.
                    ViewModel.SelectedDeliveryController = dialog.ViewModel.FarmViewModel;
                }
            }
        }
        #endregion
    }
}
