/*
 * Edits the selected silent-authentication URL. The callback suffix is stripped so the shared
 * server dialog shows only the server part. On OK the entry at the same position is replaced with
 * the dialog's generated URL. Unlike the appliance commands, no custom validation method is set
 * here.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Presentation.Dialogs;
    using CreateGateway.ViewModels;
    using Dialogs.ManageGateways;
    using Properties;
    using Utils.Logging;

    /// <summary>
    /// The silent authentication url command.
    /// </summary>
    public class EditSilentAuthenticationUrlCommand : SilentAuthenticationCommandBase
    {
        public EditSilentAuthenticationUrlCommand(SilentAuthenticationViewModel viewModel)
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
            // Execute strips the suffix from the selected URL and locates it, so a non-empty
            // selection is required.
            return !String.IsNullOrEmpty(ViewModel.SelectedSilentAuthenticationUrl);
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        public override void Execute(object parameter)
        {
            Logger.TraceInfo("EditSilentAuthenticationUrlCommand.Execute");

            using (var host = new MMCDialogHost<AddEditServerDialog, AddEditServerDialogViewModel>())
            {
                AddEditServerDialogViewModel serverVM = host.ViewModel;
                serverVM.WindowTitle = Resources.EditSilentAuthCommand_EditSilentAuthServer_Title;
                serverVM.CurrentServerList = ViewModel.SilentAuthenticationUrls;
                serverVM.HelpText = Resources.AddEditSilentAuthUrlCommand_ExampleAccessControllerCallbackUrl;
                // Replace removes every occurrence of the callback suffix. Example: with suffix S,
                // a selected URL "hostS" shows as "host".
                serverVM.ServerAddress = ViewModel.SelectedSilentAuthenticationUrl.Replace(Resources.AddEditSilentAuthUrlCommand_SilentAuthCallbackURL_Suffix, String.Empty);
                // The original address is the full selected URL, suffix included, not the stripped
                // value shown for editing.
                serverVM.OriginalServerAddress = ViewModel.SelectedSilentAuthenticationUrl;
                serverVM.AddressLabel = Resources.AddSilentAuthUrlCommand_AddSilentAuthServer_Label;
                // The suffix is handed to the dialog separately as ResourceURL.
                serverVM.ResourceURL = Resources.AddEditSilentAuthUrlCommand_SilentAuthCallbackURL_Suffix;

                if (host.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The index is read after the dialog closes, from the selected URL. Removing
                    // and then inserting keeps the order; unlike EditSTAUrlCommand, the selection
                    // is not reassigned afterwards.
                    int index = SelectedSilentAuthenticationUrlIndex();
                    ViewModel.SilentAuthenticationUrls.RemoveAt(index);
                    ViewModel.SilentAuthenticationUrls.Insert(index, serverVM.GeneratedUrl());
                }
            }
        }
    }
}
