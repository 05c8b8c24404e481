/*
 * Moves the selected Secure Ticket Authority URL one place up and moves the matching entry in
 * SecureTicketAuthoritys by the same indices. CanExecute requires a selection, no load balancing
 * and an item that is not first. Execute removes the URL, reinserts it one slot higher, reselects
 * it, and then shifts the STA entry.
 */
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways
{
    public class MoveSTAUrlUpCommand : STAUrlCommandBase
    {
        public MoveSTAUrlUpCommand(SecureTicketAuthorityViewModel viewModel)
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
            // Reordering is disabled when nothing is selected or while the STA servers are load
            // balanced.
            if (string.IsNullOrEmpty(ViewModel.SelectedSecureTicketAuthorityUrl) || ViewModel.AreStaServersLoadBalanced)
                return false;

            int selectedItemIndex = SelectedSTAUrlIndex();
            // Index 0 cannot move up. A selection missing from the list gives -1, which also
            // disables the command.
            return selectedItemIndex > 0;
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
            string destination = ViewModel.SelectedSecureTicketAuthorityUrl;
            int selectedItemIndex = SelectedSTAUrlIndex();
            int newLocationIndex = selectedItemIndex - 1;

            ViewModel.SecureTicketAuthorityUrls.RemoveAt(selectedItemIndex);
            // Remove, then insert at the old index minus 1. Moving c in [a,b,c] gives [a,b], then
            // [a,c,b].
            ViewModel.SecureTicketAuthorityUrls.Insert(newLocationIndex, destination);
            ViewModel.SelectedSecureTicketAuthorityUrl = destination;

            SecureTicketAuthority staEntry = GetSTAEntryPerUrl(ViewModel.SelectedSecureTicketAuthorityUrl);
            if (staEntry != null)
            {
                // Uses the URL list's indices, so the two lists must stay aligned. The entry is
                // moved only when one matches the URL.
                ViewModel.SecureTicketAuthoritys.RemoveAt(selectedItemIndex);
                ViewModel.SecureTicketAuthoritys.Insert(newLocationIndex, staEntry);
            }
        }
    }
}
