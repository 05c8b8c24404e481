/*
 * Opens the app group dialog in edit mode on the page's selected group. On OK it replaces that
 * group in the list with a copy of the edited AppGroupInfo and selects the new entry; cancelling
 * changes nothing.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups.Commands
{
    /// <summary>
    /// Command to edit the selected app group.
    /// </summary>
    public class EditAppGroupCommand : CommandBase<ManageAppGroupsPageViewModel>
    {
        public EditAppGroupCommand(ManageAppGroupsPageViewModel viewModel)
            : base(viewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
             // InitializeDialog copies SelectedAppGroup when editing, so the command is disabled
             // when nothing is selected.
             return ViewModel.SelectedAppGroup != null;
        }

        public override void Execute(object parameter)
        {
            using (var dialog = new MMCDialogHost<AddEditAppGroupDialog, AddEditAppGroupViewModel>())
            {
                dialog.ViewModel.InitializeDialog(ViewModel, true);
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var appGroupInfo = dialog.ViewModel.AppGroupInfo;
                    
                    // SelectedAppGroup is still the original object, because the dialog worked on
                    // a copy. The lookup matches its old name ignoring case, so a group renamed in
                    // the dialog is still found.
                    int index = ViewModel.GetIndexOfSelectedAppGroup();
                    if (index < 0 || appGroupInfo == null)
                    {
                        // With no matching entry nothing is replaced, and the edits are discarded
                        // even though the dialog returned OK.
                        return;
                    }

                    // Assigning by index replaces the entry in place and keeps its position. The
                    // selection is set again because the old object is no longer in the list.
                    ViewModel.AppGroups[index] = new AppGroupInfoViewModel(appGroupInfo);
                    ViewModel.SelectedAppGroup = ViewModel.AppGroups[index];
                }
            }
        }
    }
}
