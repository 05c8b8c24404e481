using Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways
{
    public class RemoveApplianceCommand : ApplianceCommandBase
    {
        public RemoveApplianceCommand(ApplianceViewModel viewModel)
            : base(viewModel)
        {
        }

        // Summary:

        //     Returns true if this command can be executed.

        // Parameters:

        //   parameter:

        //     A ICommandParameter instance.
        public override bool CanExecute(object parameter)
        {
            return !string.IsNullOrEmpty(ViewModel.SelectedAppliance);
        }
        //
        // Summary:
        //     Execute this command.
        //
        // Parameters:
        //   parameter:
        //     A ICommandParameter instance.
        public override void Execute(object parameter)
        {
            // IndexOf finds the first equal name, so if there are duplicates the earliest one is
            // removed. CanExecute only checks that something is selected.
            int selectedItemIndex = SelectedApplianceIndex();
            ViewModel.Appliances.RemoveAt(selectedItemIndex);
        }
    }
}
