/*
 * Opens a modal dialog that shows the selected group member's display name and its security
 * identifier, looked up in the view model's Members by name. It reuses the add/view dialog in
 * read-only form.
 */
using System.Windows;
using Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands.DeliveryControllers
{
    /// <summary>
    /// A UI command to View add group member.
    /// </summary>
    public class ViewGroupMemberCommand : Presentation.Commands.CommandBase<UsersControlViewModel>
    {
        public ViewGroupMemberCommand(UsersControlViewModel viewModel)
            : base(viewModel)
        {
        }

        /// <summary>
        ///  Invokes a modal dialog.
        /// </summary>
        public override void Execute(object parameter)
        {
            using (Presentation.Dialogs.MMCDialogHost<AddViewGroupMemberDialog, AddViewGroupMemberDialogViewModel> dialogHost = new Presentation.Dialogs.MMCDialogHost<AddViewGroupMemberDialog, AddViewGroupMemberDialogViewModel>())
            {
                // Initialize dialog ViewModel for the View window
                dialogHost.ViewModel.WindowTitle = Properties.Resources.AddViewGroupMemberDialog_ViewTitle;
                dialogHost.ViewModel.InitializeDialog(base.ViewModel.Members);
                // Hiding Cancel and setting IsReadOnly make the shared add/view dialog
                // display-only.
                dialogHost.ViewModel.CancelButtonVisibility = Visibility.Collapsed;
                dialogHost.ViewModel.IsReadOnly = true;
                dialogHost.ViewModel.DisplayName = base.ViewModel.SelectedGroupMember;
                // This lookup needs the selected name to be a key of Members, but CanExecute only
                // checks that a name is selected, not that Members contains it.
                dialogHost.ViewModel.SecurityIdentifier = base.ViewModel.Members[base.ViewModel.SelectedGroupMember];
                dialogHost.ShowDialog();
            }
        }

        public override bool CanExecute(object parameter)
        {
            return !string.IsNullOrEmpty(ViewModel.SelectedGroupMember);
        }
    }
}
