/*
 * Adds a farm zone name to the string list of a FarmZonesDialogViewModel through the shared
 * add/edit string dialog. Execute sets the dialog up for add mode with a blank value and the
 * zone-specific title, label and helper, and hands it the parent view model. On OK, the entered
 * string is appended and selected. CanExecute is not overridden here and comes from
 * AddCommandBase.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.StringDialog;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Commands
{
    public class AddFarmZoneCommand : AddCommandBase<string>
    {
        #region Construction

        public AddFarmZoneCommand(FarmZonesDialogViewModel viewModel)
            : base(viewModel)
        { }

        #endregion

        #region Command Implementation

        public override void Execute(object parameter)
        {
            using (var dialog = new MMCDialogHost<AddEditStringDialog, AddEditStringDialogViewModel>())
            {
                dialog.ViewModel.WindowTitle = Resources.AddEditFarmZoneDialog_AddWindowTitle;
                dialog.ViewModel.Label = Resources.AddEditFarmZoneDialog_LabelText;
                // Add mode together with an empty StringValue starts the dialog blank, unlike the
                // edit command, which leaves StringValue unset.
                dialog.ViewModel.IsEditMode = false;
                dialog.ViewModel.ParentViewModel = ViewModel;
                dialog.ViewModel.Helper = new AddEditFarmZoneDialogViewModelHelper();
                dialog.ViewModel.StringValue = string.Empty;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The value is read from the dialog view model here, while still inside the
                    // using block, before the host is disposed.
                    ViewModel.Items.Add(dialog.ViewModel.StringValue);
                    // Selecting the same string that was just appended keeps the selection on an
                    // item present in Items.
                    ViewModel.SelectedItem = dialog.ViewModel.StringValue;
                }
            }
        }
        #endregion
    }
}
