/*
 * Opens the trusted URL dialog prefilled with the selected list item and, on OK, replaces that
 * item at the same position. TrustedUrl and OriginalTrustedUrl both come from the selection, so an
 * unchanged URL passes validation even though it is already in the list.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.AppShortcuts
{
    using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    public class EditTrustedUrlCommand : EditCommandBase<string>
    {
        public EditTrustedUrlCommand(IAddEditRemoveListViewModel<string> viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            Logger.TraceInfo("EditTrustedUrlCommand.Execute");

            using (var dialogHost = new MMCDialogHost<AddEditTrustedUrlsDialog, AddEditTrustedUrlsViewModel>())
            {
                var viewModel = dialogHost.ViewModel;
                viewModel.WindowTitle = Resources.WebReceiver_AppShortcuts_EditTrustedUrlDialog_WindowTitle;
                viewModel.CurrentTrustedUrlList = this.ViewModel.Items;

                viewModel.TrustedUrl = this.ViewModel.SelectedItem;
                // The setter trims this value and removes trailing slashes; ValidateInternal
                // compares against that normalised form.
                viewModel.OriginalTrustedUrl = this.ViewModel.SelectedItem;

                if (dialogHost.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Remove it from our collection
                    var indexOfTrustedUrlItemToEdit = this.ViewModel.Items.IndexOf(this.ViewModel.SelectedItem);
                    // The index is found before removal and reused for Insert, which keeps the
                    // edited URL in place. SelectedItem must be in Items; otherwise IndexOf
                    // returns -1 and RemoveAt fails.
                    this.ViewModel.Items.RemoveAt(indexOfTrustedUrlItemToEdit);

                    // The URL is stripped the same way it was validated before it is inserted.
                    var strippedTrustedUrl = UrlHelper.StripPath(viewModel.TrustedUrl);
                    viewModel.TrustedUrl = strippedTrustedUrl;

                    // Insert it back at the same index, with modifications
                    this.ViewModel.Items.Insert(indexOfTrustedUrlItemToEdit, viewModel.TrustedUrl);
                    // The stored string becomes the selection, so the edited item stays selected.
                    this.ViewModel.SelectedItem = viewModel.TrustedUrl;
                }
            }
        }
    }
}
