/*
 * Moves the selected app group one position earlier in AppGroups and keeps it selected. It is
 * enabled only when a group is selected and it is not already first.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups.Commands
{
    using Obrotro.DeliveryServices.Admin.Presentation.Commands;

    public class MoveUpCommand : CommandBase<ManageAppGroupsPageViewModel>
    {
        public MoveUpCommand(ManageAppGroupsPageViewModel pageViewModel)
            : base(pageViewModel) { }

        public override bool CanExecute(object parameter)
        {
            if (ViewModel.SelectedAppGroup == null || ViewModel.AppGroups.Count == 0)
            {
                return false;
            }

            var idx = ViewModel.AppGroups.IndexOf(ViewModel.SelectedAppGroup);

            // Index 0 is already first. An index of -1, meaning not found, also fails this test.
            return idx > 0;
        }

        public override void Execute(object parameter)
        {
            var selected = ViewModel.SelectedAppGroup;
            int originalIdx = ViewModel.AppGroups.IndexOf(selected);
            int newIdx = originalIdx - 1;

            // For example, index 2 is removed and reinserted at 1. Reassigning SelectedAppGroup
            // then points the selection back at the moved group.
            ViewModel.AppGroups.RemoveAt(originalIdx);
            ViewModel.AppGroups.Insert(newIdx, selected);
            ViewModel.SelectedAppGroup = selected;
        }
    }
}
