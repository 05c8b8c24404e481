using Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways
{
    public class RemoveSilentAuthenticationUrlCommand : SilentAuthenticationCommandBase
    {
        public RemoveSilentAuthenticationUrlCommand(SilentAuthenticationViewModel viewModel)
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
            return !string.IsNullOrEmpty(ViewModel.SelectedSilentAuthenticationUrl);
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
            // This is the index of the first matching URL, so with duplicates the earliest copy is
            // removed. CanExecute only checks that something is selected.
            int selectedItemIndex = SelectedSilentAuthenticationUrlIndex();
            ViewModel.SilentAuthenticationUrls.RemoveAt(selectedItemIndex);
        }
    }
}
