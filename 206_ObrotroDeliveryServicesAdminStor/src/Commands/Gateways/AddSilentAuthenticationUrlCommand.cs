namespace Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways
{
    using System.Diagnostics.CodeAnalysis;
    using Presentation.Dialogs;
    using CreateGateway.ViewModels;
    using Dialogs.ManageGateways;
    using Properties;
    using Utils.Logging;

    /// <summary>
    /// The add silent authentication url command.
    /// </summary>
    public class AddSilentAuthenticationUrlCommand : SilentAuthenticationCommandBase
    {
        public AddSilentAuthenticationUrlCommand(SilentAuthenticationViewModel viewModel)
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
            Logger.TraceInfo("AddSilentAuthenticationUrlCommand.Execute");

            // Reuses the same server dialog as appliances but sets no custom validation.
            using (var host = new MMCDialogHost<AddEditServerDialog, AddEditServerDialogViewModel>())
            {
                AddEditServerDialogViewModel serverVM = host.ViewModel;
                serverVM.WindowTitle = Resources.AddSilentAuthUrlCommand_AddSilentAuthServer_Title;
                serverVM.CurrentServerList = ViewModel.SilentAuthenticationUrls;
                serverVM.HelpText = Resources.AddEditSilentAuthUrlCommand_ExampleAccessControllerCallbackUrl;
                serverVM.AddressLabel = Resources.AddSilentAuthUrlCommand_AddSilentAuthServer_Label;
                // The callback suffix is appended by the dialog; the edit command strips this same
                // suffix back off, so the two must stay in step.
                serverVM.ResourceURL = Resources.AddEditSilentAuthUrlCommand_SilentAuthCallbackURL_Suffix;

                if (host.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Only an OK result adds the URL.
                    ViewModel.SilentAuthenticationUrls.Add(serverVM.GeneratedUrl());
                }
            }
        }
    }
}
