/*
 * Defines the add/edit gateway zone dialog and the command that opens it to add a zone. The
 * command shows the dialog in an MMC host seeded from the assign-zones view model. On OK, it
 * appends the entered zone name to the assigned zones and selects it.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.OptimalHDXGateways
{
    public partial class AddEditGatewayZoneDialog : MMCOkCancelDialog<AddEditGatewayZoneDialogViewModel>
    {
        public AddEditGatewayZoneDialog()
        {
            InitializeComponent();
            InitializeViewModel();
        }
    }

    public class AddGatewayZoneCommand : CommandBase<AssignZonesDialogViewModel>
    {
        public AddGatewayZoneCommand(AssignZonesDialogViewModel viewModel) : base(viewModel)
        {
        }

        /// <summary>
        /// Adding a zone is always allowed, whatever the parameter.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            // The using block disposes the dialog host once the result and zone name have been
            // read.
            using (MMCDialogHost<AddEditGatewayZoneDialog, AddEditGatewayZoneDialogViewModel> addGatewayZoneDialog = new MMCDialogHost<AddEditGatewayZoneDialog, AddEditGatewayZoneDialogViewModel>())
            {
                addGatewayZoneDialog.ViewModel.InitializeViewModel(this.ViewModel, false);
                System.Windows.Forms.DialogResult result = addGatewayZoneDialog.ShowDialog();

                // Cancel or any other result leaves the assigned zones and the selection
                // untouched.
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    this.ViewModel.AssignedZones.Add(addGatewayZoneDialog.ViewModel.ZoneName);
                    this.ViewModel.SelectedZone = addGatewayZoneDialog.ViewModel.ZoneName;
                }
            }            
        }
    }
}
