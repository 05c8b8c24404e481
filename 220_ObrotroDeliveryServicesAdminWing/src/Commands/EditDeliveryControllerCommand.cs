/*
 * Edits the selected delivery controller through the same farm edit dialog that the add command
 * uses. The dialog receives the result of Clone() rather than the selected object, plus a snapshot
 * of the list and the multi-site and auth-service flags. On OK, the dialog's farm view model
 * replaces the original at the same position and becomes the selection. The command is enabled
 * only while a controller is selected.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Common.Controls;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;
using System;
using System.Linq;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Commands
{
    public class EditDeliveryControllerCommand : Presentation.Commands.CommandBase<DeliveryControllersViewModel>
    {
        #region Construction

        public EditDeliveryControllerCommand(DeliveryControllersViewModel viewModel)
            : base(viewModel) {}

        #endregion

        #region Command Implementation

        public override bool CanExecute(object parameter) {
            // This guard is what makes SelectedDeliveryController.Clone() in Execute reachable
            // without a null selection.
            return ViewModel.SelectedDeliveryController != null;
        }

        public override void Execute(object parameter) {
            using (var dialog = new MMCDialogHost<EditServerFarmFormControl, EditServerFarmViewModel>())
            {
                dialog.ViewModel.WindowTitle = Resources.ManageServerFarms_EditDialogTitle;
                dialog.ViewModel.InitializeDialog(ViewModel.SelectedDeliveryController.Clone(), ViewModel.DeliveryControllers.ToList(), ViewModel.IsMultiSiteConfigured, ViewModel.IsForAuthService);
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    // IndexOf is given the still-selected original instance. Replacing by index
                    // keeps the controller in the same slot of the list instead of moving it to
                    // the end.
                    int index = ViewModel.DeliveryControllers.IndexOf(ViewModel.SelectedDeliveryController);
                    ViewModel.DeliveryControllers[index] = dialog.ViewModel.FarmViewModel;
                    ViewModel.SelectedDeliveryController = ViewModel.DeliveryControllers[index];
                }
            }
        }
        #endregion
    }
}
