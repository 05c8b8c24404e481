/*
 * Lets the administrator add one appliance address to a gateway's appliance list. Execute sets up
 * the shared server-address dialog for appliances and plugs in the base class's host-name and
 * duplicate check. When the user confirms, the dialog's generated URL is appended to the list.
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
    /// The add appliance command.
    /// </summary>
    public class AddApplianceCommand : ApplianceCommandBase
    {
        public AddApplianceCommand(ApplianceViewModel viewModel)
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
            // Adding is never blocked here; bad host names and duplicates are rejected by the
            // dialog's custom validation instead.
            return true;
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        public override void Execute(object parameter)
        {
            Logger.TraceInfo("AddClusterNodeCommand.Execute");

            using (var host = new MMCDialogHost<AddEditServerDialog, AddEditServerDialogViewModel>())
            {
                AddEditServerDialogViewModel serverVM = host.ViewModel;
                serverVM.WindowTitle = Resources.AddEditApplianceDialog_AddTitle;
                // With CustomValidation on, ValidateApplianceUrl decides what is accepted: an
                // invalid host name or a case-insensitive duplicate of CurrentServerList fails.
                serverVM.CustomValidation = true;
                serverVM.CustomValidationMethod = ValidateApplianceUrl;
                serverVM.CurrentServerList = ViewModel.Appliances;
                serverVM.AddressLabel = Resources.AddEditApplianceDialog_ApplianceAddress;
                // Appliance addresses take no resource suffix, unlike the silent-authentication
                // and STA URLs.
                serverVM.ResourceURL = String.Empty;
                serverVM.HelpText = Resources.AddEditApplianceDialog_HelpText;

                // On Cancel the list is left untouched, and the using block disposes the host
                // either way.
                if (host.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The new appliance goes at the end of the list.
                    ViewModel.Appliances.Add(serverVM.GeneratedUrl());
                }
            }
        }
    }
}
