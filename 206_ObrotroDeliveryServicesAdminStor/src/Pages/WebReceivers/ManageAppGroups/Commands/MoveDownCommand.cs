/*
 * Moves the selected app group one position later in ManageAppGroupsPageViewModel.AppGroups and
 * keeps it selected. It is enabled only when something is selected and that group is not already
 * last.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups.Commands
{
    using Obrotro.DeliveryServices.Admin.Presentation.Commands;

    public class MoveDownCommand : CommandBase<ManageAppGroupsPageViewModel>
    {
        public MoveDownCommand(ManageAppGroupsPageViewModel pageViewModel)
            : base(pageViewModel) { }

        public override bool CanExecute(object parameter)
        {
            if (ViewModel.SelectedAppGroup == null || ViewModel.AppGroups.Count == 0)
            {
                return false;
            }

            var idx = ViewModel.AppGroups.IndexOf(ViewModel.SelectedAppGroup);

            // For example, with 4 groups, indexes 0 to 2 can move down and index 3 cannot.
            return idx < ViewModel.AppGroups.Count - 1;
        }

        public override void Execute(object parameter)
        {
            var selected = ViewModel.SelectedAppGroup;
            int originalIdx = ViewModel.AppGroups.IndexOf(selected);
            int newIdx = originalIdx + 1;

            // The group is removed and reinserted one slot later. For example, index 1 moves to
            // index 2. The selection is then set back to the moved group.
            ViewModel.AppGroups.RemoveAt(originalIdx);
            ViewModel.AppGroups.Insert(newIdx, selected);
            ViewModel.SelectedAppGroup = selected;
        }
    }
}
