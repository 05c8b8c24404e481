/*
 * Base for the silent authentication URL commands, giving subclasses the position of the selected
 * URL in SilentAuthenticationUrls.
 */
using System;

using Obrotro.DeliveryServices.Admin.Presentation.Commands;
using Obrotro.DeliveryServices.Admin.Stores.CreateGateway.ViewModels;

namespace Obrotro.DeliveryServices.Admin.Stores.Commands.Gateways
{
    public abstract class SilentAuthenticationCommandBase : CommandBase<SilentAuthenticationViewModel>
    {
        protected SilentAuthenticationCommandBase(SilentAuthenticationViewModel viewModel)
            : base(viewModel)
        {
        }

        protected int SelectedSilentAuthenticationUrlIndex()
        {
            // Yields -1 when the selection is not in the list, and the first index if the URL
            // occurs more than once.
            int index = ViewModel.SilentAuthenticationUrls.IndexOf(ViewModel.SelectedSilentAuthenticationUrl);
            return index;
        }
    }
}
