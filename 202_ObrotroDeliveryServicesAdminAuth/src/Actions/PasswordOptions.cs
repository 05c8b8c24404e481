/*
 * Lets an administrator edit a site's password options and then write them to the back end, in two
 * steps. Execute loads the current data model, shows it in a modal dialog, and sets the shared
 * IsModified flag only when the user confirms. A later SaveChanges call checks that flag, copies
 * the password settings from the business layer's data model and sends them for the site, so
 * Execute must run first.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Actions
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;

    using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.PasswordOptions;
    using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
    using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Properties;
    using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    /// <summary>
    /// Action handler for Password Options action 
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reason: Inherited class")]
    public class PasswordOptions : ActionHandlerBase
    {
        /// <summary>
        /// Actionid for the Password options action
        /// </summary>
        public const string ActionId = "ManagePasswordOptions";

        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordOptions"/> class
        /// </summary>
        public PasswordOptions()
            : base(ActionId, Resources.PasswordOptions_ManagePWOptions_ActionName)
        {
        }

        #region ActionHandlerBase Members

        /// <summary>
        /// Executes the Password Options action
        /// </summary>
        /// <param name="parameter">User-defined parameter</param>
        public override void Execute(object parameter)
        {
            // Without a business layer there is nothing to load or save, so the error is logged
            // and the dialog never opens.
            if (this.ExplicitCommonBL == null)
            {
                Logger.TraceError(Resources.ActionHandler_No_ExplicitBL);
                return;
            }

            var currentModel = this.GetDataModel();

            // The using block disposes the dialog host once the dialog closes, whatever the
            // result.
            using (var passwordOptionsDialogHost = new MMCDialogHost<PasswordOptionsFormControl, PasswordOptionsViewModel>())
            {
                passwordOptionsDialogHost.ViewModel.WindowTitle = Resources.Manage_Password_Options;
                // The view model gets the current model before showing, so the dialog opens with
                // the existing settings.
                passwordOptionsDialogHost.ViewModel.SetExplicitCommonModel(currentModel);

                // Cancelling leaves IsModified as it was, so a cancelled edit alone causes no
                // write.
                if (passwordOptionsDialogHost.ShowDialog(parameter) == DialogResult.OK)
                {
                    this.IsModified = true;
                }
            }
        }

        /// <summary>
        /// Saves the changes to the storefront
        /// </summary>
        public override void SaveChanges()
        {
            // Both flags must be true, for example a confirmed dialog on an enabled handler,
            // before anything is written.
            if (this.IsModified & this.Enabled)
            {
                // Only these three settings are copied into the object sent to
                // UpdatePasswordOptions.
                var passwordOptions = new Models.PasswordOptions
                {
                    AllowUserToChangePassword = this.ExplicitCommonBL.DataModel.PasswordOptions.AllowUserToChangePassword,
                    PasswordExpiryWarningOption = this.ExplicitCommonBL.DataModel.PasswordOptions.PasswordExpiryWarningOption,
                    PasswordExpiryWarningPeriod = this.ExplicitCommonBL.DataModel.PasswordOptions.PasswordExpiryWarningPeriod
                };

                this.ExplicitCommonBL.UpdatePasswordOptions(this.AuthenticationSiteSummary.IISSiteDetails, passwordOptions);
            }
        }

        #endregion
    }
}
