/*
 * Opens the add-beacon dialog for the manage-beacons list and, when the user confirms, hands the
 * new beacon to the list's view model. The dialog's address fields start empty, it gets the add
 * title and help text, and the addresses of the existing external beacons are copied into its
 * UrlList before it is shown.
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
    public class AddBeaconCommand : AddCommandBase<BeaconDTO>
    {
        public AddBeaconCommand(IAddEditRemoveListViewModel<BeaconDTO> viewModel)
            : base(viewModel)
        { 
        }

        public override void Execute(object parameter)
        {
            Logger.TraceInfo("AddBeaconCommand.Execute");
            using (var host = new MMCDialogHost<AddEditBeacon, AddEditBeaconViewModel>())
            {
                host.ViewModel.BeaconAddress = string.Empty;
                host.ViewModel.WindowTitle = Resources.AddEditExternalBeacon_AddTitle;
                host.ViewModel.OriginalBeaconAddress = string.Empty;
                host.ViewModel.UrlList = new System.Collections.Generic.List<string>();
                host.ViewModel.HelpText = Resources.AddEditExternalBeacon_ExampleAddress;
                // The cast assumes the list view model is a ManageBeaconViewModel; any other type
                // makes it throw InvalidCastException.
                var viewModel = (ManageBeaconViewModel)this.ViewModel;
                var externalBeacons = viewModel.ExternalBeacons;
                host.ViewModel.UrlList.AddRange(System.Linq.Enumerable.Select(externalBeacons, (elem => elem.Address)));
                // Only OK adds the beacon; cancelling leaves the list unchanged, and the using
                // block disposes the host either way.
                if (host.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    viewModel.AddExternalBeacon(host.ViewModel.Beacon);
                }
            }
        }
    }
}
