/*
 * Opens the Assign Zones dialog for the selected delivery controller and, on OK, replaces that
 * controller's zones with the dialog's list, then rechecks direct access and marks the page dirty.
 */
using System.Windows.Forms;

using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.OptimalHDXGateways
{
    /// <summary>
    /// This is a custom ICommand class that will:
    /// 1. Show the Assign Zones dialog
    /// 2. Upon user clicking the Ok button modifying the associated zones.
    /// </summary>
    public class ManageZoneMappingCommand : CommandBase<OptimalHDXViewModel>
    {

        #region Construction

        public ManageZoneMappingCommand(OptimalHDXViewModel viewModel)
            : base(viewModel)
        {
        }

        #endregion // Construction

        #region ICommand Members

        public override bool CanExecute(object parameter)
        {
            // Both Execute and the dialog's InitializeViewModel read the selected controller, so a
            // controller must be selected.
            return ViewModel.SelectedDeliveryController != null;
        }

        public override void Execute(object parameter)
        {
            using (var dialogHost = new MMCDialogHost<AssignZonesDialog, AssignZonesDialogViewModel>())
            {
                dialogHost.ViewModel.InitializeViewModel(ViewModel);

                if (dialogHost.ShowDialog() == DialogResult.OK)
                {
                    // Clears the list and then adds zones one by one; each step raises the
                    // controller's change notifications.
                    ViewModel.SelectedDeliveryController.Zones.Clear();

                    foreach (var zone in dialogHost.ViewModel.AssignedZones)
                    {
                        ViewModel.SelectedDeliveryController.Zones.Add(zone);
                    }

                    // An empty zone list together with no farms switches direct access off.
                    ViewModel.SelectedDeliveryController.ValidateExternalOnlySetting();
                    ViewModel.SetDirty();
                }
            }
        }

        #endregion // ICommand Members

    }
}
