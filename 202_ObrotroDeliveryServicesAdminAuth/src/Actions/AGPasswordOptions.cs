/*
 * Adds an admin action for whether users may change their own password, and writes that choice
 * back later. Execute loads the data model through GetDataModel and turns the stored option into a
 * boolean. It then shows the password-options dialog and, on OK, keeps the dialog's answer and
 * sets IsModified only when the answer differs from the stored one. SaveChanges runs as a separate
 * step and does nothing unless Execute marked a change and the action is enabled. It builds a new
 * PasswordOptions from the kept answer, copies the two expiry-warning values from the BL's cached
 * model so they stay as they were, and sends it through the BL.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.AGPasswordOptions;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Properties;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Actions
{
    public class AGPasswordOptions : ActionHandlerBase
    {
        public const string ActionId = "AGManagePasswordOptions";

        public AGPasswordOptions() : base(ActionId, Resources.Manage_Password_Options)
        {
        }

        /// <summary>
        /// Holds the dialog's answer between Execute and SaveChanges.
        /// </summary>
        private bool IsChangePasswordAllowed { get; set; }

        public override void Execute(object parameter)
        {
            if (this.ExplicitCommonBL == null)
            {
                Logger.TraceError(Resources.ActionHandler_No_ExplicitBL);
                return;
            }

            ExplicitCommonModel dataModel = GetDataModel();

            // Only Always maps to true; every other option maps to false, and SaveChanges writes
            // false back as Never.
            var currentChangePasswordSetting = dataModel.PasswordOptions.AllowUserToChangePassword == PasswordChangeOption.Always;

            using (var passwordOptionsDialog = new MMCDialogHost<AGPasswordOptionsFormControl, AGPasswordOptionsViewModel>())
            {
                passwordOptionsDialog.ViewModel.WindowTitle = Resources.Manage_Password_Options;
                passwordOptionsDialog.ViewModel.SetExplicitCommonModel(dataModel);

                if (passwordOptionsDialog.ShowDialog(parameter) == System.Windows.Forms.DialogResult.OK)
                {
                    IsChangePasswordAllowed = passwordOptionsDialog.ViewModel.IsChangePasswordAllowed;
                    // For example, a stored Always gives true; if the user clears the box, false
                    // differs from true, so IsModified becomes true. Cancel leaves IsModified as
                    // it was.
                    IsModified = !(IsChangePasswordAllowed == currentChangePasswordSetting);
                }
            }
        }

        public override void SaveChanges()
        {
            if (this.IsModified && this.Enabled)
            {
                // The expiry-warning fields are read from the BL's model at save time, so only the
                // change-password option differs from what was loaded.
                var newPasswordOptions = new Models.PasswordOptions
                    {
                        AllowUserToChangePassword = IsChangePasswordAllowed ? PasswordChangeOption.Always : PasswordChangeOption.Never,
                        PasswordExpiryWarningOption = ExplicitCommonBL.DataModel.PasswordOptions.PasswordExpiryWarningOption,
                        PasswordExpiryWarningPeriod = ExplicitCommonBL.DataModel.PasswordOptions.PasswordExpiryWarningPeriod
                    };

                ExplicitCommonBL.UpdatePasswordOptions(AuthenticationSiteSummary.IISSiteDetails, newPasswordOptions);
            }
        }
    }
}
