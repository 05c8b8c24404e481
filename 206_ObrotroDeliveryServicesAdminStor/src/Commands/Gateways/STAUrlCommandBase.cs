/*
 * Base for the Secure Ticket Authority URL commands. It gives subclasses the selected URL's
 * position in SecureTicketAuthorityUrls and a lookup of the matching SecureTicketAuthority entry
 * by URL.
 */
using System;

using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways
{
    public abstract class STAUrlCommandBase : CommandBase<SecureTicketAuthorityViewModel>
    {
        protected STAUrlCommandBase(SecureTicketAuthorityViewModel viewModel)
            : base(viewModel)
        {
        }

        protected int SelectedSTAUrlIndex()
        {
            // IndexOf returns -1 when nothing matches, and the first index when the URL appears
            // more than once.
            int index = ViewModel.SecureTicketAuthorityUrls.IndexOf(ViewModel.SelectedSecureTicketAuthorityUrl);
            return index;
        }

        protected SecureTicketAuthority GetSTAEntryPerUrl(string selectedUrl)
        {
            foreach(SecureTicketAuthority sta in ViewModel.SecureTicketAuthoritys)
            {
                // Uses an exact, case-sensitive string comparison, returning the first match or
                // null if no entry matches.
                if (sta.StaUrl == selectedUrl)
                {
                    return sta;
                }
            }
            return null;
        }
    }
}
