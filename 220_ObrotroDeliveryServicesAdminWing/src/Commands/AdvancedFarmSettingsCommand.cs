/*
 * Opens the advanced settings dialog for the farm being edited in an EditServerFarmViewModel. On
 * OK, it writes the dialog's results back into that farm view model. The dialog is initialized
 * from ViewModel.FarmViewModel. The command is always enabled. On Cancel, nothing is copied, so
 * the farm keeps its previous values.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;
using Obrotro.DeliveryServices.Admin.Wing.Common.Properties;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Commands
{
    public class AdvancedFarmSettingsCommand : CommandBase<EditServerFarmViewModel> {
        public AdvancedFarmSettingsCommand(EditServerFarmViewModel viewModel)
            : base(viewModel) { }

        public override bool CanExecute(object parameter) {
            return true;
        }

        public override void Execute(object parameter) {
            using (var dialog = new MMCDialogHost<AdvancedFarmSettingsDialog, AdvancedFarmSettingsDialogViewModel>()) {
                dialog.ViewModel.WindowTitle = Resources.AdvancedSettings_Title;
                dialog.ViewModel.Description = Resources.AdvancedSettings_Description;
                dialog.ViewModel.InitializeDialog(ViewModel.FarmViewModel);
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    var farmVm = ViewModel.FarmViewModel;
                    // Explicit (int) casts convert each AdvancedSettings value to the type of the
                    // matching farm view model property; the four assignments are independent of
                    // each other.
                    farmVm.BypassDuration = (int)dialog.ViewModel.AdvancedSettings.ByPassDuration;
                    farmVm.AllFailedBypassDuration = (int)dialog.ViewModel.AdvancedSettings.AllFailedByPassDuration;
                    farmVm.MaxFailedServersPerRequest = (int)dialog.ViewModel.AdvancedSettings.MaxFailedServersPerRequest;
                    farmVm.TicketTimeToLive = (int)dialog.ViewModel.AdvancedSettings.TicketTimeToLive;
                    // Zones are replaced wholesale. Clearing before AddRange means zones removed
                    // in the dialog disappear, and zones that were kept are not added twice.
                    farmVm.Zones.Clear();
                    farmVm.Zones.AddRange(dialog.ViewModel.AdvancedSettings.Zones);
                }
            }
        }
    }
}
