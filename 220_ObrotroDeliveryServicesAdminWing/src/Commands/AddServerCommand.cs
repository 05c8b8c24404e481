/*
 * Adds a server name to the list of a ConfigureXmlServiceFarmViewModel through the shared add/edit
 * string dialog. It follows the same steps as the farm zone add command. Only the title, the
 * server-name label and the AddEditServerDialogViewModelHelper differ. On OK, the entered name is
 * appended to Items and becomes the selected item; on Cancel the list is untouched. CanExecute
 * comes from AddCommandBase.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.StringDialog;
using Obrotro.DeliveryServices.Admin.Wing.Common.Controls;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Commands
{
    public class AddServerCommand : AddCommandBase<string>
    {
        #region Construction

        public AddServerCommand(ConfigureXmlServiceFarmViewModel viewModel)
            : base(viewModel)
        { }

        #endregion

        #region Command Implementation

        public override void Execute(object parameter)
        {
            using (var dialog = new MMCDialogHost<AddEditStringDialog, AddEditStringDialogViewModel>())
            {
                dialog.ViewModel.WindowTitle = Resources.AddServerCommand_Execute_Add_Server;
                dialog.ViewModel.Label = Resources.AddEditServerDialog_ServerName;
                // Add mode is paired with an empty starting StringValue, so the field opens blank.
                dialog.ViewModel.IsEditMode = false;
                dialog.ViewModel.ParentViewModel = ViewModel;
                dialog.ViewModel.Helper = new AddEditServerDialogViewModelHelper();
                dialog.ViewModel.StringValue = string.Empty;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The entered name is read before the using block disposes the dialog host,
                    // and then appended at the end of the list.
                    ViewModel.Items.Add(dialog.ViewModel.StringValue);
                    // Selecting the just-added name keeps SelectedItem pointing at an entry that
                    // exists in Items.
                    ViewModel.SelectedItem = dialog.ViewModel.StringValue;
                }
            }
        }
        #endregion
    }
}
