/*
 * Lets the user enter a group member by hand. Execute opens a modal add-member dialog seeded with
 * the view model's current members. Only when the user clicks OK does it pass the entered display
 * name and the upper-cased security identifier to the view model's AddGroup.
 */
using System;

using System.Windows.Forms;

using Axe = Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings;


namespace Obrotro.DeliveryServices.Admin.Stores.Commands.DeliveryControllers
{
    public class AddGroupManuallyCommand : AddGroupMemberCommandBase
    {
        public AddGroupManuallyCommand(UsersControlViewModel viewModel) 
            : base(Axe.Resources.AddGroupMember_Manually_Text, viewModel) 
        {
        }
        public override void Execute(object parameter)
        {
            // The using block disposes the dialog host whether the user confirms or cancels.
            using (var dlgAddUser = new MMCDialogHost<AddViewGroupMemberDialog, AddViewGroupMemberDialogViewModel>())
            {
                dlgAddUser.ViewModel.WindowTitle = Axe.Resources.AddViewGroupMemberDialog_Title;
                dlgAddUser.ViewModel.Description = Axe.Resources.AddViewGroupMemberDialog_Description;
                // Hands the current members to the dialog, which has to happen before ShowDialog
                // is called.
                dlgAddUser.ViewModel.InitializeDialog(ViewModel.Members);

                if (dlgAddUser.ShowDialog() == DialogResult.OK)
                {
                    // The identifier is upper-cased before it is stored, so s-1-5-32-544 is added
                    // as S-1-5-32-544.
                    ViewModel.AddGroup(dlgAddUser.ViewModel.DisplayName, dlgAddUser.ViewModel.SecurityIdentifier.ToUpper());
                }
            }
        }
    }
}
