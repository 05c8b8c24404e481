/*
 * Moves the selected Secure Ticket Authority URL one place down and moves the matching entry in
 * SecureTicketAuthoritys by the same indices. CanExecute requires a selection, no load balancing
 * and an item that is not last. Execute removes the URL, reinserts it one slot lower, reselects
 * it, and then shifts the STA entry.
 */
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways
{
    public class MoveSTAUrlDownCommand : STAUrlCommandBase
    {
        public MoveSTAUrlDownCommand(SecureTicketAuthorityViewModel viewModel)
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
            // With three URLs, indices 0 and 1 can move down and index 2 cannot.
            return selectedItemIndex < ViewModel.SecureTicketAuthorityUrls.Count - 1;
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
            // The URL is captured before removal so that it can be reinserted and reselected.
            string destination = ViewModel.SelectedSecureTicketAuthorityUrl;
            int selectedItemIndex = SelectedSTAUrlIndex();
            int newLocationIndex = selectedItemIndex + 1;

            ViewModel.SecureTicketAuthorityUrls.RemoveAt(selectedItemIndex);
            // After RemoveAt, inserting at the old index plus 1 places the URL one slot lower.
            // Moving a in [a,b,c] gives [b,c], then [b,a,c].
            ViewModel.SecureTicketAuthorityUrls.Insert(newLocationIndex, destination);
            ViewModel.SelectedSecureTicketAuthorityUrl = destination;

            SecureTicketAuthority staEntry = GetSTAEntryPerUrl(ViewModel.SelectedSecureTicketAuthorityUrl);
            if (staEntry != null)
            {
                // Uses the URL list's indices, so the two lists must be kept in the same order.
                // The entry is moved only if one matches the URL.
                ViewModel.SecureTicketAuthoritys.RemoveAt(selectedItemIndex);
                ViewModel.SecureTicketAuthoritys.Insert(newLocationIndex, staEntry);
            }
        }
    }
}
