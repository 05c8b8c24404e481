/*
 * Removes the selected delivery controller from DeliveryControllersViewModel. Two guards can each
 * refuse with an information message box and leave the list unchanged. After a removal, the
 * selection moves to the controller now at the same position, or to the new last one. The command
 * is enabled only while a controller is selected.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Wing.Common.Controls;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;
using System;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Commands
{
    public class RemoveDeliveryControllerCommand : Presentation.Commands.CommandBase<DeliveryControllersViewModel>
    {
        #region Construction

        public RemoveDeliveryControllerCommand(DeliveryControllersViewModel viewModel)
            : base(viewModel) {}
        #endregion

        #region Command Implementation

        public override bool CanExecute(object parameter) {
            return ViewModel.SelectedDeliveryController != null;
        }

        public override void Execute(object parameter) {
            // First guard: when not for the auth service and multi-site is configured, a
            // controller whose ShowWarningIcon is false is refused with the in-use message.
            if ((!ViewModel.IsForAuthService) && (ViewModel.IsMultiSiteConfigured) && (!ViewModel.SelectedDeliveryController.ShowWarningIcon))
            {
                ViewModel.MessageBoxProvider.Show(Resources.RemoveDeliveryControllerCommand_InUseMessageBox_Title,
                                                Resources.RemoveDeliveryControllerCommand_InUseMessageBox_Message,
                                                Resources.RemoveDeliveryControllerCommand_InUseMessageBox_WindowTitle, CustomMessageBoxButton.Ok, CustomMessageBoxIcon.Information);
                return;
            }

            if (ViewModel.IsMultiSiteConfigured)
            {
                // Second guard: with multi-site configured, removal is refused when exactly two
                // controllers are in the list; the count is compared with 2 only.
                if (ViewModel.DeliveryControllers.Count.Equals(2))
                {
                    ViewModel.MessageBoxProvider.Show(Resources.RemoveDeliveryControllerCommand_NotEnoughControllersMessageBox_Title,
                                                Resources.RemoveDeliveryControllerCommand_NotEnoughControllersMessageBox_Message,
                                                Resources.RemoveDeliveryControllerCommand_NotEnoughControllersMessageBox_WindowTitle, CustomMessageBoxButton.Ok, CustomMessageBoxIcon.Information);
                    return;
                }
            }

            // The index is captured before Remove, since the removed object no longer has a
            // position afterwards.
            var index = ViewModel.DeliveryControllers.IndexOf(ViewModel.SelectedDeliveryController);
            ViewModel.DeliveryControllers.Remove(ViewModel.SelectedDeliveryController);

            // Adjust index is necessary, since we removed a farm.
            if (index > ViewModel.DeliveryControllers.Count - 1) {
                index = ViewModel.DeliveryControllers.Count - 1;
            }

            // If the list is now empty, the index has become -1, so indexing is skipped and the
            // selection is not reassigned.
            if (ViewModel.DeliveryControllers.Count > 0) {
                ViewModel.SelectedDeliveryController = ViewModel.DeliveryControllers[index];
            }
        }

        #endregion
    }
}
