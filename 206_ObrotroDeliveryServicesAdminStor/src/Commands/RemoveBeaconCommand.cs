/*
 * Removes the currently selected external beacon through the manage-beacons view model, with no
 * confirmation prompt.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList;
using Obrotro.DeliveryServices.Admin.Stores.Dialogs.ManageBeacons;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands
{
    /// <summary>
    /// Command to remove an beacon from the StoreBeaconList.ExternalBeacons collection sub category.
    /// </summary>
    public class RemoveBeaconCommand : RemoveCommand<BeaconDTO>
    {
        public RemoveBeaconCommand(IAddEditRemoveListViewModel<BeaconDTO> viewModel)
            : base(viewModel)
        { 
        }

        public override void Execute(object parameter)
        {
            Logger.TraceInfo("RemoveBeaconCommand.Execute");
            // The cast requires a ManageBeaconViewModel; whatever SelectedExternalBeacon holds
            // when Execute runs is passed unchanged to RemoveExternalBeacon.
            var viewModel = (ManageBeaconViewModel) this.ViewModel;
            viewModel.RemoveExternalBeacon(viewModel.SelectedExternalBeacon);
        }
    }
}
