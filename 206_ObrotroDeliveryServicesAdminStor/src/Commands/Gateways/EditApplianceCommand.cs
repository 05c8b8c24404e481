/*
 * Edits the selected appliance address in place. The shared server dialog opens prefilled with the
 * current value and uses the same validation as the add command. On OK the entry at the same
 * position is swapped for the dialog's generated URL, so the list keeps its order.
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
    /// The edit appliance command.
    /// </summary>
    public class EditApplianceCommand : ApplianceCommandBase
    {
        public EditApplianceCommand(ApplianceViewModel viewModel)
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
            // A non-empty selection is required because Execute both prefills the dialog from it
            // and locates the entry by it.
            return !String.IsNullOrEmpty(ViewModel.SelectedAppliance);
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        public override void Execute(object parameter)
        {
            Logger.TraceInfo("EditClusterNodeCommand.Execute");

            using (var host = new MMCDialogHost<AddEditServerDialog, AddEditServerDialogViewModel>())
            {
                AddEditServerDialogViewModel serverVM = host.ViewModel;
                serverVM.WindowTitle = Resources.AddEditApplianceDialog_EditTitle;
                serverVM.CustomValidation = true;
                serverVM.CustomValidationMethod = ValidateApplianceUrl;
                serverVM.CurrentServerList = ViewModel.Appliances;
                serverVM.ServerAddress = ViewModel.SelectedAppliance;
                // The current value is also kept as the original so it can be told apart from a
                // duplicate. ValidateApplianceUrl accepts a case-insensitive match to its initial
                // URL before it checks the list.
                serverVM.OriginalServerAddress = ViewModel.SelectedAppliance;
                serverVM.AddressLabel = Resources.AddEditApplianceDialog_ApplianceAddress;
                serverVM.ResourceURL = String.Empty;

                if (host.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The index is looked up after the dialog closes, from the still-selected
                    // value. Removing and then inserting at that index leaves every other
                    // appliance where it was.
                    int index = SelectedApplianceIndex();
                    ViewModel.Appliances.RemoveAt(index);
                    ViewModel.Appliances.Insert(index, serverVM.GeneratedUrl());
                }
            }
        }
    }
}
