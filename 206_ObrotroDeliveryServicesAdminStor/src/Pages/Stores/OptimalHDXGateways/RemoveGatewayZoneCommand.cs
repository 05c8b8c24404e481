/*
 * Removes the selected zone from the assign-zones dialog's list and moves the selection to the
 * first remaining zone. It can run only while at least one zone is assigned. When the last zone is
 * removed, SelectedZone keeps its old value.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.OptimalHDXGateways
{
    public class RemoveGatewayZoneCommand : CommandBase<AssignZonesDialogViewModel>
    {
        public RemoveGatewayZoneCommand(AssignZonesDialogViewModel viewModel)
            : base(viewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return base.ViewModel.AssignedZones.Count > 0;
        }

        public override void Execute(object parameter)
        {
            base.ViewModel.AssignedZones.Remove(base.ViewModel.SelectedZone);
            if (base.ViewModel.AssignedZones.Count > 0)
            {
                base.ViewModel.SelectedZone = base.ViewModel.AssignedZones[0];
            }
        }
    }
}
