/*
 * Wizard command on the pre-import review page that opens a modal gateway review dialog for the
 * gateway currently chosen to be overwritten. It is enabled only while a gateway is chosen. It
 * also passes the page's view model into the dialog before the dialog is shown.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.PreImportReview.Commands
{
    public class PreviewCommand : CommandBase<PreImportReviewViewModel>
    {
        /// <summary>
        /// Creates a command that shows a preview of the gateway selected for overwriting.
        /// </summary>
        /// <param name="viewModel"></param>
        public PreviewCommand(PreImportReviewViewModel viewModel)
            : base(viewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            // The placeholder and create-new entries both wrap null, so the command stays disabled
            // while either of them is selected.
            return ViewModel.SelectedGatewayToOverwrite != null;
        }

        public override void Execute(object parameter)
        {
            // The using block disposes the dialog host once ShowDialog returns.
            using (var dialog = new MMCDialogHost<GatewayReviewDialog, GatewayReviewDialogViewModel>())
            {
                // Initialization must come before ShowDialog, so the dialog opens already
                // populated from this page's view model.
                dialog.ViewModel.InitializeViewModel(ViewModel);
                dialog.ViewModel.WindowTitle = Resources.GatewayImportConfig_PreImportReview_Page_WindowTitle;
                dialog.ShowDialog();
            }
        }

    }
}
