/*
 * Removes the selected content item from an AddEditAppGroupViewModel's Items and selects a
 * neighbouring item. It is enabled only while a non-empty item is selected, and does nothing when
 * the index lookup fails.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups.Commands
{
    using Obrotro.DeliveryServices.Admin.Presentation.Commands;

    public class RemoveContentCommand : CommandBase<AddEditAppGroupViewModel>
    {
        public RemoveContentCommand(AddEditAppGroupViewModel viewModel)
            : base(viewModel) { }

        public override bool CanExecute(object parameter)
        {
            return !string.IsNullOrEmpty(ViewModel.SelectedItem);
        }

        public override void Execute(object parameter)
        {
            var indexOfSelected = ViewModel.GetIndexOfSelectedAppGroup();
            if (indexOfSelected < 0)
            {
                return;
            }

            ViewModel.Items.RemoveAt(indexOfSelected);

            // Clears the selection once the last item is gone, so the command disables itself.
            if (ViewModel.Items.Count == 0)
            {
                ViewModel.SelectedItem = null;
                return;
            }

            // The previous item is selected, or the new first item when index 0 was removed. For
            // example, removing index 3 selects what is now index 2.
            ViewModel.SelectedItem = indexOfSelected == 0 ? ViewModel.Items[0] : ViewModel.Items[indexOfSelected - 1];
        }
    }
}
