/*
 * Opens the trusted URL dialog in add mode and appends the accepted URL to the list view model.
 * OriginalTrustedUrl stays null, so the dialog validates every entry against the current list.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.AppShortcuts
{
    using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    public class AddTrustedUrlCommand : AddCommandBase<string>
    {
        public AddTrustedUrlCommand(IAddEditRemoveListViewModel<string> viewModel)
            : base(viewModel)
        {
        }

        public override void Execute(object parameter)
        {
            Logger.TraceInfo("AddTrustedUrlCommand.Execute");

            using (var dialogHost = new MMCDialogHost<AddEditTrustedUrlsDialog, AddEditTrustedUrlsViewModel>())
            {
                var viewModel = dialogHost.ViewModel;
                viewModel.WindowTitle = Resources.WebReceiver_AppShortcuts_AddTrustedUrlDialog_WindowTitle;
                // The dialog gets the live Items collection, not a copy, as the set its validator
                // checks against.
                viewModel.CurrentTrustedUrlList = this.ViewModel.Items;

                if (dialogHost.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The dialog validated the path-stripped form, so the same stripping is
                    // applied before the URL is stored.
                    var strippedTrustedUrl = UrlHelper.StripPath(viewModel.TrustedUrl);
                    viewModel.TrustedUrl = strippedTrustedUrl;

                    // The new entry is appended at the end and then made the current selection.
                    this.ViewModel.Items.Add(viewModel.TrustedUrl);
                    this.ViewModel.SelectedItem = viewModel.TrustedUrl;
                }
            }
        }
    }
}
