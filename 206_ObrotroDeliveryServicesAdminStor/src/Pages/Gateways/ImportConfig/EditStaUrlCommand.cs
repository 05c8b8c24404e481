/*
 * Opens a modal dialog to edit the URL of the STA selected in the resolver view model. When the
 * user confirms with OK, the edited URL is written back to that STA; cancelling leaves it
 * unchanged.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig
{
    public class EditStaUrlCommand : CommandBase<STAResolverViewModel>
    {
        public EditStaUrlCommand(STAResolverViewModel viewModel)
            : base(viewModel)
        {
        }

        /// <summary>
        /// The dialog's view model reads SelectedSta during initialization, so the command stays
        /// disabled until an STA is selected.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return ViewModel.SelectedSta != null;
        }

        public override void Execute(object parameter)
        {
            using (MMCDialogHost<EditStaUrlDialog, EditStaUrlDialogViewModel> host = new MMCDialogHost<EditStaUrlDialog, EditStaUrlDialogViewModel>())
            {
                host.ViewModel.InitializeViewModel(ViewModel);
                host.ViewModel.WindowTitle = Resources.EditStaUrlCommand_Execute_Edit_STAs;
                // Show the dialog
                if (host.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ViewModel.SelectedSta.EditedUrl = host.ViewModel.EditedStaUrl;
                }
            }
        }
    }
}
