/*
 * Edits the selected farm zone string of a FarmZonesDialogViewModel with the shared add/edit
 * string dialog in edit mode. Unlike the add command, it does not preset StringValue. On OK, the
 * selected string is replaced in place by the dialog's StringValue and then reselected. On Cancel,
 * Items is unchanged. CanExecute is inherited from EditCommandBase.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.StringDialog;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;
using System;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Commands
{
    public class EditFarmZoneCommand : EditCommandBase<string>
    {
        #region Construction

        public EditFarmZoneCommand(FarmZonesDialogViewModel viewModel)
            : base(viewModel)
        { }

        #endregion

        #region Command Implementation

        public override void Execute(object parameter)
        {
            using (var dialog = new MMCDialogHost<AddEditStringDialog, AddEditStringDialogViewModel>())
            {
                dialog.ViewModel.WindowTitle = Resources.AddEditFarmZoneDialog_EditWindowTitle;
                dialog.ViewModel.Label = Resources.AddEditFarmZoneDialog_LabelText;
                dialog.ViewModel.IsEditMode = true;
                dialog.ViewModel.ParentViewModel = ViewModel;
                dialog.ViewModel.Helper = new AddEditFarmZoneDialogViewModelHelper();
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // For strings, IndexOf returns the first equal value, so if Items held two
                    // equal zones, the first of them is the one replaced.
                    var index = ViewModel.Items.IndexOf(ViewModel.SelectedItem);
                    ViewModel.Items[index] = dialog.ViewModel.StringValue;
                    // Reselecting through the index picks up the new string, since the old
                    // SelectedItem value is no longer in the list.
                    ViewModel.SelectedItem = ViewModel.Items[index];
                }
            }
        }
        #endregion
    }
}
