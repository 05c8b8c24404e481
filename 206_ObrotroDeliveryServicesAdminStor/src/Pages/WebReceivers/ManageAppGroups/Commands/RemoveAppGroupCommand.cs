/*
 * Removes the selected app group from AppGroups and moves the selection to a neighbour. It is
 * enabled whenever a group is selected, and does nothing when the selection cannot be located.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups.Commands
{
    using Obrotro.DeliveryServices.Admin.Presentation.Commands;

    public class RemoveAppGroupCommand : CommandBase<ManageAppGroupsPageViewModel>
    {
        public RemoveAppGroupCommand(ManageAppGroupsPageViewModel pageViewModel)
            : base(pageViewModel) { }

        public override bool CanExecute(object parameter)
        {
            return ViewModel.SelectedAppGroup != null;
        }

        public override void Execute(object parameter)
        {
            var indexOfSelected = ViewModel.GetIndexOfSelectedAppGroup();

            if (indexOfSelected < 0)
            {
                return;
            }

            ViewModel.AppGroups.RemoveAt(indexOfSelected);
            // The selection is cleared first, so it stays null when the list ends up empty.
            ViewModel.SelectedAppGroup = null;

            if (ViewModel.AppGroups.Count == 0)
            {
                return;
            }

            // The previous neighbour is selected, or the new first item when index 0 was removed.
            // For example, removing C from [A,B,C,D] selects B.
            ViewModel.SelectedAppGroup = indexOfSelected > 0 ? ViewModel.AppGroups[indexOfSelected - 1] : ViewModel.AppGroups[0];
        }
    }
}
