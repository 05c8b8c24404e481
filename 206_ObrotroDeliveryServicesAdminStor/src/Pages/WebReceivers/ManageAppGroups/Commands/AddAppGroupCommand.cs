/*
 * Opens the app group dialog in add mode for the manage page. On OK it appends a copy of the
 * dialog's AppGroupInfo to the page's list and selects it; cancelling leaves the list unchanged.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups.Commands
{
    /// <summary>
    /// Command to add an app group.
    /// </summary>
    public class AddAppGroupCommand : CommandBase<ManageAppGroupsPageViewModel>
    {
        public AddAppGroupCommand(ManageAppGroupsPageViewModel viewModel)
            : base(viewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            // Adding needs no selection, so the command is always enabled.
            return true;
        }

        public override void Execute(object parameter)
        {
            using (var dialog = new MMCDialogHost<AddEditAppGroupDialog, AddEditAppGroupViewModel>())
            {
                // false puts the dialog in add mode: a blank keyword-based group plus the
                // duplicate-name check.
                dialog.ViewModel.InitializeDialog(ViewModel, false);
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Copying gives the list its own object and AppNames collection, separate from
                    // the dialog that is disposed at the end of the using block.
                    var appGroupInfoViewModel = new AppGroupInfoViewModel(dialog.ViewModel.AppGroupInfo);
                    ViewModel.AppGroups.Add(appGroupInfoViewModel);
                    ViewModel.SelectedAppGroup = appGroupInfoViewModel;
                }
            }
        }
    }
}
