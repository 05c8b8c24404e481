/*
 * Adds a Secure Ticket Authority entry for a gateway. A dialog collects the STA server address,
 * and on confirmation the generated URL goes into both SecureTicketAuthorityUrls and
 * SecureTicketAuthoritys and becomes the selected URL. The two lists are appended together so that
 * one index refers to the same STA in both, which EditSTAUrlCommand relies on when it replaces
 * entries by position.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways
{
    using System.Diagnostics.CodeAnalysis;
    using RoamingModel.DTO;
    using Presentation.Dialogs;
    using Dialogs.ManageGateways;
    using CreateGateway.ViewModels;
    using Properties;
    using Utils.Logging;

    /// <summary>
    /// The add sta url command.
    /// </summary>
    public class AddSTAUrlCommand : STAUrlCommandBase
    {
        public AddSTAUrlCommand(SecureTicketAuthorityViewModel viewModel)
            : base(viewModel)
        {
        }

        /// <summary>
        /// Determine whether the command can be run.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        /// <returns>true if the command can be run, false otherwise.</returns>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        public override void Execute(object parameter)
        {
            Logger.TraceInfo("AddSTAUrlCommand.Execute");

            using (var host = new MMCDialogHost<AddEditStaDialog, AddEditStaDialogViewModel>())
            {
                AddEditStaDialogViewModel staVM = host.ViewModel;
                staVM.CurrentStaList = ViewModel.SecureTicketAuthoritys;
                staVM.AddressLabel = Resources.AddEditSTAUrlCommand_STAServer_Label;
                // The resource label is passed as the URL suffix; EditSTAUrlCommand strips this
                // same string back out when it reopens an entry.
                staVM.ResourceURL = Resources.AddEditSTAUrlCommand_STAServerResource_Label;
                staVM.HelpText = Resources.AddEditSTAUrlCommand_ExampleSTAUrl;
                staVM.WindowTitle = Resources.AddSTAUrlCommand_AddSecureTicketAuthority_Title;
                staVM.StaHelpText = Resources.AddEditSTAUrlCommand_STA_Help_Text;

                if (host.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var generatedUrl = staVM.GeneratedUrl();
                    ViewModel.SecureTicketAuthorityUrls.Add(generatedUrl);
                    // Selecting the new URL puts the focus on the item just added.
                    ViewModel.SelectedSecureTicketAuthorityUrl = generatedUrl;

                    // Only the validation flag comes from the dialog here; the secret argument is
                    // not taken from it, whereas the edit command passes the dialog's secret.
                    var newSta = new SecureTicketAuthority(generatedUrl, staVM.StaValidationEnabled, "");
                    ViewModel.SecureTicketAuthoritys.Add(newSta);
                }
            }
        }
    }
}
