using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ManageAppGroups.Commands
{
    /// <summary>
    /// Command to add content to an app group.
    /// </summary>
    public class AddContentCommand : CommandBase<AddEditAppGroupViewModel>
    {
        public AddContentCommand(AddEditAppGroupViewModel viewModel)
            : base(viewModel)
        {
        }

        /// <summary>
        /// Determines whether this instance can execute the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if this instance can execute the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(object parameter)
        {
            using (var dialog = new MMCDialogHost<AddEditAppGroupContentDialog, AddEditAppGroupContentViewModel>())
            {
                // The true argument is passed through to the content dialog's InitializeDialog.
                dialog.ViewModel.InitializeDialog(ViewModel, true);
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ViewModel.Items.Add(dialog.ViewModel.Content);
                    // The newly added last entry is selected, for example index 2 after a third
                    // name is added.
                    ViewModel.SelectedItem = ViewModel.Items[ViewModel.Items.Count - 1];
                }
            }
        }
    }
}
