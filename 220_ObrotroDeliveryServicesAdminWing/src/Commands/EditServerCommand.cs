/*
 * Edits the selected server name of a ConfigureXmlServiceFarmViewModel with the shared add/edit
 * string dialog in edit mode. It uses the server title and label and
 * AddEditServerDialogViewModelHelper. On OK, the name at the selected item's position is
 * overwritten with the dialog's StringValue, and that entry is reselected, so the server keeps its
 * place in the ordered list. CanExecute comes from EditCommandBase.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.StringDialog;
using Obrotro.DeliveryServices.Admin.Wing.Common.Controls;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;
using System;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Commands
{
    public class EditServerCommand : EditCommandBase<string>
    {
        #region Construction

        public EditServerCommand(ConfigureXmlServiceFarmViewModel viewModel)
            : base(viewModel)
        { }

        #endregion

        #region Command Implementation

        public override void Execute(object parameter)
        {
            using (var dialog = new MMCDialogHost<AddEditStringDialog, AddEditStringDialogViewModel>())
            {
                dialog.ViewModel.WindowTitle = Resources.EditServerCommand_Execute_Edit_Server;
                dialog.ViewModel.Label = Resources.AddEditServerDialog_ServerName;
                dialog.ViewModel.IsEditMode = true;
                dialog.ViewModel.ParentViewModel = ViewModel;
                dialog.ViewModel.Helper = new AddEditServerDialogViewModelHelper();
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The index is taken from the old value before the overwrite, because
                    // afterwards the old string can no longer be found.
                    var index = ViewModel.Items.IndexOf(ViewModel.SelectedItem);
                    ViewModel.Items[index] = dialog.ViewModel.StringValue;
                    // Selecting Items[index] rather than the old SelectedItem makes the selection
                    // follow the renamed entry.
                    ViewModel.SelectedItem = ViewModel.Items[index];
                }
            }
        }
        #endregion
    }
}
