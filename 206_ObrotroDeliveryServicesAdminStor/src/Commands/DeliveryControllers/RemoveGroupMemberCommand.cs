/*
 * Removes the selected member from a users control view model. It deletes the name from both the
 * keyed Members collection and the GroupMembers collection, then clears the selection.
 */
using Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands.DeliveryControllers
{
    /// <summary>
    /// A UI command to Remove group member.
    /// </summary>
    public class RemoveGroupMemberCommand : Presentation.Commands.CommandBase<UsersControlViewModel>
    {
        public RemoveGroupMemberCommand(UsersControlViewModel viewModel)
            : base(viewModel)
        {
        }

        /// <summary>
        /// Remove a group membet from list of members.
        /// </summary>
        public override void Execute(object parameter)
        {
            string selectedMember = base.ViewModel.SelectedGroupMember;
            // Both checks matter: an empty selection is skipped, and a name that is not a key of
            // Members leaves both collections untouched.
            if (!string.IsNullOrEmpty(selectedMember) && base.ViewModel.Members.ContainsKey(selectedMember))
            {
                base.ViewModel.Members.Remove(selectedMember);
                base.ViewModel.GroupMembers.Remove(selectedMember);
                // Clearing the selection leaves CanExecute false until another member is selected.
                base.ViewModel.SelectedGroupMember = null;
            }
        }

        public override bool CanExecute(object parameter)
        {
            return !string.IsNullOrEmpty(ViewModel.SelectedGroupMember);
        }
    }
}
