/*
 * Cog-menu action that opens the export-certificates dialog for the authentication service
 * supplied at construction. It is registered under the ActionId constant with a localized caption.
 * Each Execute creates, initialises, shows and disposes a new dialog host.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Dialogs.ExportCertificates;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Models;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Abstractions;
using Obrotro.StoreFront.Model.Authentication;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Actions
{
    public class ShowExportCertsCommand : AuthenticationExtensionActionBase
    {
        public const string ActionId = "ShowExportCerts";
        /// <summary>
        /// Kept for every Execute, so each dialog this action opens works on the same service
        /// instance.
        /// </summary>
        private AuthenticationService authService;

        public ShowExportCertsCommand(AuthenticationService authService) : base(ActionId, Resources.ShowExportCertsCommandCogText)
        {
            this.authService = authService;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void  Execute(object parameter)
        {
 	        using(var exportSAMLCerts = new MMCDialogHost<ExportCertificatesDialog, ExportCertificateViewModel>())
             {
                 // The service is assigned before Initialise is called on the dialog's view model.
                 // The dialog result is not used.
                 exportSAMLCerts.ViewModel.AuthenticationService = authService;
                 exportSAMLCerts.ViewModel.Initialise();
                 exportSAMLCerts.ShowDialog();
             }
        }
    }
}
