/*
 * Command on the auth-type page that reruns callback verification on demand. It is enabled only
 * while the view model holds a non-empty callback URL, and it calls VerifyCallback with
 * userRequested set to true.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Commands;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Gateways.ImportConfig.AuthTypeSelection.Command
{
    public class VerifyCallbackCommand : CommandBase<AuthTypeSelectionViewModel>
    {
        public VerifyCallbackCommand(AuthTypeSelectionViewModel viewModel)
            : base(viewModel)
        {
        }

        public override bool CanExecute(object parameter)
        {
            return !string.IsNullOrEmpty(ViewModel.CallbackURL);
        }

        public override void Execute(object parameter)
        {
            ViewModel.VerifyCallback(true);
        }
    }
}
