/*
 * Opens the beacon dialog in edit mode for the currently selected external beacon and passes the
 * confirmed result back to the manage-beacons view model. The dialog gets the edit title, the help
 * text, the addresses of all external beacons including the selected one, the selected beacon
 * itself, and that beacon's current address as OriginalBeaconAddress. Nothing is written back
 * unless the dialog returns OK.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.AddBeacons;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageBeacons;
using Obrotro.DeliveryServices.Admin.Stores.Properties;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands
{
    /// <summary>
    /// Class to support the edit of the StoreBeaconList.ExternalBeacons collection sub category.
    /// </summary>
    public class EditBeaconCommand : EditCommandBase<BeaconDTO>
    {
        public EditBeaconCommand(IAddEditRemoveListViewModel<BeaconDTO> viewModel)
            : base(viewModel)
        { 
        }

        public override void Execute(object parameter)
        {
            Logger.TraceInfo("EditBeaconCommand.Execute");
            // Throws InvalidCastException if the list view model is not a ManageBeaconViewModel.
            var viewModel = (ManageBeaconViewModel) this.ViewModel;
            var externalBeacons = viewModel.ExternalBeacons;
            using (var host = new MMCDialogHost<AddEditBeacon, AddEditBeaconViewModel>())
            {
                host.ViewModel.WindowTitle = Resources.AddEditExternalBeacon_EditTitle;
                host.ViewModel.HelpText = Resources.AddEditExternalBeacon_ExampleAddress;
                host.ViewModel.UrlList = new System.Collections.Generic.List<string>();
                host.ViewModel.UrlList.AddRange(System.Linq.Enumerable.Select(externalBeacons, (elem => elem.Address)));

                host.ViewModel.Beacon = viewModel.SelectedExternalBeacon;
                // A selection is required here: with no SelectedExternalBeacon, reading Address
                // throws NullReferenceException.
                host.ViewModel.OriginalBeaconAddress = viewModel.SelectedExternalBeacon.Address;
                if (host.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    viewModel.UpdateExternalBeacon(host.ViewModel.Beacon);
                }
            }
        }
    }
}
