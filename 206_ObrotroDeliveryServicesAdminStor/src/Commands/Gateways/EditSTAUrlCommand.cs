/*
 * Edits the selected STA entry. The dialog opens with the server address (resource suffix removed)
 * and the stored validation flag and secret. On OK, SecureTicketAuthorityUrls and
 * SecureTicketAuthoritys each get the replacement at the same index. This relies on the two lists
 * staying aligned by position, as AddSTAUrlCommand appends to both together.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways
{
    using System;

    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels;
    using Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageGateways;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    /// <summary>
    /// The edit sta url command.
    /// </summary>
    public class EditSTAUrlCommand : STAUrlCommandBase
    {
        public EditSTAUrlCommand(SecureTicketAuthorityViewModel viewModel)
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
            // Execute strips and looks up the selected URL, so it must be non-empty.
            return !String.IsNullOrEmpty(ViewModel.SelectedSecureTicketAuthorityUrl);
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        public override void Execute(object parameter)
        {
            Logger.TraceInfo("EditSTAUrlCommand.Execute");

            using (var host = new MMCDialogHost<AddEditStaDialog, AddEditStaDialogViewModel>())
            {
                // Replace removes every occurrence of the resource suffix, leaving the server part
                // for the address box; ResourceURL below gives the dialog the suffix separately.
                var staIx = ViewModel.SelectedSecureTicketAuthorityUrl
                                     .Replace(Resources.AddEditSTAUrlCommand_STAServerResource_Label, String.Empty);

                AddEditStaDialogViewModel staVm = host.ViewModel;
                staVm.CurrentStaList = ViewModel.SecureTicketAuthoritys;
                staVm.StaAddress = staIx;
                // The original address is the full URL, suffix included, unlike StaAddress.
                staVm.OriginalStaAddress = ViewModel.SelectedSecureTicketAuthorityUrl;
                staVm.AddressLabel = Resources.AddEditSTAUrlCommand_STAServer_Label;
                staVm.ResourceURL = Resources.AddEditSTAUrlCommand_STAServerResource_Label;
                staVm.HelpText = Resources.AddEditSTAUrlCommand_ExampleSTAUrl;
                staVm.WindowTitle = Resources.EditSTAUrlCommand_EditSecureTicketAuthority_Title;
                staVm.StaValidationEnabledCheckboxText = Resources.AddEditSTAUrlCommand_STA_Checkbox_Text;
                staVm.StaValidationSecretLabel = Resources.AddEditSTAUrlCommand_STA_Secret_Label;
                staVm.StaHelpText = Resources.AddEditSTAUrlCommand_STA_Help_Text;

                // Looks up the stored STA record for the selected URL to prefill the validation
                // settings.
                var currentSta = GetSTAEntryPerUrl(ViewModel.SelectedSecureTicketAuthorityUrl);

                // With no matching record, the dialog keeps its own initial flag and secret.
                if (currentSta != null)
                {
                    staVm.StaValidationEnabled = currentSta.StaValidationEnabled;
                    staVm.StaValidationSecret = currentSta.StaValidationSecret;
                }

                if (host.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // One index serves both lists, and it is read before either list is changed.
                    var staListIx = SelectedSTAUrlIndex();
                    ViewModel.SecureTicketAuthorityUrls.RemoveAt(staListIx);
                    var newSTAUrl = staVm.GeneratedUrl();
                    ViewModel.SecureTicketAuthorityUrls.Insert(staListIx, newSTAUrl);
                    // The new URL is reselected because removing the old entry dropped it from the
                    // list.
                    ViewModel.SelectedSecureTicketAuthorityUrl = newSTAUrl;

                    ViewModel.SecureTicketAuthoritys.RemoveAt(staListIx);
                    // The record is replaced at the same index with the dialog's flag and secret,
                    // and its URL matches the new URL-list entry.
                    ViewModel.SecureTicketAuthoritys.Insert(staListIx, new SecureTicketAuthority(newSTAUrl, staVm.StaValidationEnabled, staVm.StaValidationSecret));
                }
            }

        }
    }
}
