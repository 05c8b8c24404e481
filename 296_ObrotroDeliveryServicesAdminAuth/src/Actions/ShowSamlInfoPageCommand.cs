/*
 * Opens the SAML information dialog as an admin action: each Execute creates a dialog host, gives
 * its view model the authentication service passed to the constructor, initialises and shows it,
 * then disposes the host when the using block ends.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Abstractions;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Dialogs.SamlInfo;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Models;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.StoreFront.Model.Authentication;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Actions
{
    public class ShowSamlInfoPageCommand : AuthenticationExtensionActionBase
    {
        public const string ActionId = "ShowSamlInfo";

        private AuthenticationService authService;

        public ShowSamlInfoPageCommand(AuthenticationService authService) : base(ActionId, Resources.ShowSamlInfoCogTitle)
        {
            this.authService = authService;
        }

        /// <summary>
        /// Always returns true, so the action is enabled whatever the parameter.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            using (MMCDialogHost<SamlInfoDialog, SamlInfoViewModel> dialog = new MMCDialogHost<SamlInfoDialog, SamlInfoViewModel>())
            {
                // The service is assigned before Initialise so the view model already holds it
                // while initialising.
                dialog.ViewModel.AuthenticationService = authService;
                dialog.ViewModel.Initialise();
                dialog.ShowDialog();
            }
        }
    }
}
