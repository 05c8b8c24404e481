using Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways
{
    public class RemoveSTAUrlCommand : STAUrlCommandBase
    {
        public RemoveSTAUrlCommand(SecureTicketAuthorityViewModel viewModel)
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
            return !string.IsNullOrEmpty(ViewModel.SelectedSecureTicketAuthorityUrl);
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
            int selectedItemIndex = SelectedSTAUrlIndex();
            ViewModel.SecureTicketAuthorityUrls.RemoveAt(selectedItemIndex);
            // The same index is removed from both lists. This relies on them holding one entry per
            // URL in the same order.
            ViewModel.SecureTicketAuthoritys.RemoveAt(selectedItemIndex);
        }
    }
}
