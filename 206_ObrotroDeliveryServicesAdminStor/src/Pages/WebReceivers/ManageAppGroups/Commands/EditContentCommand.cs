/*
 * Edits the content item selected in an AddEditAppGroupViewModel. It is enabled only while a
 * non-empty item is selected. It opens a modal content dialog seeded from the view model and, on
 * OK, writes the edited content back in place and reselects it. The dialog host is disposed when
 * the command finishes.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups.Commands
{
    using Obrotro.DeliveryServices.Admin.Presentation.Commands;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

    public class EditContentCommand : CommandBase<AddEditAppGroupViewModel>
    {
        public EditContentCommand(AddEditAppGroupViewModel viewModel)
            : base(viewModel) { }

        public override bool CanExecute(object parameter)
        {
            return !string.IsNullOrEmpty(ViewModel.SelectedItem);
        }

        public override void Execute(object parameter)
        {
            using (var dialog = new MMCDialogHost<AddEditAppGroupContentDialog, AddEditAppGroupContentViewModel>())
            {
                dialog.ViewModel.InitializeDialog(ViewModel, false);
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Index is taken after the dialog closes. A negative index or a null Items
                    // list drops the edit without changing anything.
                    int indexOfSelectedAppGroup = ViewModel.GetIndexOfSelectedAppGroup();
                    if (indexOfSelectedAppGroup < 0 || ViewModel.Items == null)
                    {
                        return;
                    }

                    ViewModel.Items[indexOfSelectedAppGroup] = dialog.ViewModel.Content;
                    // Reselects the replaced item, since its string value may have changed.
                    ViewModel.SelectedItem = ViewModel.Items[indexOfSelectedAppGroup];
                }
            }
        }
    }
}
