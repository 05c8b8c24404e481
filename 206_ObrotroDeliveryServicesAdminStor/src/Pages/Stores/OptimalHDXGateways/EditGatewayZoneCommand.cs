/*
 * Opens the add/edit zone dialog in edit mode for the zone selected in the Assign Zones dialog. On
 * OK it puts the new name in the old name's place in AssignedZones.
 */
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.OptimalHDXGateways
{
    /// <summary>
    /// This is a custom ICommand class that will:
    /// 1. Show the Edit gateway zone dialog
    /// </summary>
    public class EditGatewayZoneCommand : CommandBase<AssignZonesDialogViewModel>
    {
        #region Construction

        public EditGatewayZoneCommand(AssignZonesDialogViewModel viewModel)
            : base(viewModel)
        {
        }

        #endregion // Construction

        #region ICommand Members

        public override bool CanExecute(object parameter)
        {
            // Editing needs a selected zone, which the dialog also uses to prefill the name.
            return !string.IsNullOrEmpty(ViewModel.SelectedZone);
        }

        public override void Execute(object parameter)
        {
            // Hardcode Edit
            using (var dialogHost = new MMCDialogHost<AddEditGatewayZoneDialog, AddEditGatewayZoneDialogViewModel>())
            {
                dialogHost.ViewModel.InitializeViewModel(ViewModel, true);

                if (dialogHost.ShowDialog() == DialogResult.OK)
                {
                    // Replace the zone at the same position
                    int index = ViewModel.AssignedZones.IndexOf(ViewModel.SelectedZone);
                    if (index >= 0)
                    {
                        ViewModel.AssignedZones[index] = dialogHost.ViewModel.ZoneName;
                        // Selects the replaced entry again so that the selection follows the
                        // renamed zone.
                        ViewModel.SelectedZone = ViewModel.AssignedZones[index];
                    }
                }
            }
        }

        #endregion // ICommand Members
    }
}
