/*
 * Lets an administrator switch a site between requiring a password and fully delegating credential
 * validation, and writes that choice back later. Execute reads the site's current setting through
 * the GallaVik business layer and shows it inverted as the dialog's delegation flag. On OK it
 * stores the inverted answer and marks the action modified when the answer differs from what was
 * read. SaveChanges pushes PasswordRequired to the site only when Execute left the action modified
 * and the action is enabled.
 */
using System;
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Dialogs.ConfigureDelegatedAuthentication;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces.Abstractions;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Actions
{
    public class ConfigureDelegatedAuthentication : AuthenticationExtensionActionBase
    {
        public const string ActionId = "ConfigureDelegatedAuthentication";

        public ConfigureDelegatedAuthentication()
            : base(ActionId, Properties.Resources.Configure_Delegated_Authentication)
        {
            GallaVikBL = IoC.Resolve<IGallaVikBL>();

            // By default assume that password validation should be done.
            PasswordRequired = true;
        }

        private IGallaVikBL GallaVikBL { get; set; }

        private bool PasswordRequired { get; set; }

        public override void Execute(Object parameter)
        {
            // Fallback used when there is no site summary: the value set in the constructor, or
            // the one kept from an earlier accepted dialog.
            Boolean initialPasswordRequired = this.PasswordRequired;

            // Query the PowerShell commands to get the latest data.
            if (this.AuthenticationSiteSummary != null)
            {
                var dataModel = GallaVikBL.GetDataModel(this.AuthenticationSiteSummary.IISSiteDetails);
                // A null model means the site's data could not be read, so the dialog is not shown
                // and nothing changes.
                if (dataModel == null)
                {
                    Logger.TraceError(Properties.Resources.ActionHandler_No_GallaVikBL);
                    return;
                }

                initialPasswordRequired = dataModel.PasswordRequired;
            }

            using (var dialog = new MMCDialogHost<ConfigureDelegatedAuthenticationDialog, ConfigureDelegatedAuthenticationViewModel>())
            {
                dialog.ViewModel.WindowTitle = Properties.Resources.Configure_Delegated_Authentication;
                
                // The dialog flag is the inverse of the setting, so a site with PasswordRequired
                // true shows as not delegated.
                dialog.ViewModel.FullyDelegateCredentialValidation = !initialPasswordRequired;
               
                if (dialog.ShowDialog(parameter) == DialogResult.OK)
                {
                    this.PasswordRequired = !dialog.ViewModel.FullyDelegateCredentialValidation;

                    // The comparison is against the value read on this run, not a previous edit.
                    // For example, the site reads true, the user ticks delegation, false is stored
                    // and IsModified becomes true. Cancel leaves IsModified as it was.
                    this.IsModified = (this.PasswordRequired != initialPasswordRequired);
                }
            }
        }

        public override void SaveChanges()
        {
            if (this.IsModified && this.Enabled)
            {
                GallaVikBL.SetPasswordRequired(this.AuthenticationSiteSummary.IISSiteDetails, this.PasswordRequired);
            }
        }
    }
}
