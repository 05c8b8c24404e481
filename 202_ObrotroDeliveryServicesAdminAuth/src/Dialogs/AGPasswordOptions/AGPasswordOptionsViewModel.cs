/*
 * View model behind the password-options dialog, holding one boolean: whether users may always
 * change their password. SetExplicitCommonModel sets that boolean from the model, where Always
 * means true. SaveChangesInternal, run through the ExplicitCommonViewModelBase, writes Always or
 * Never into the BL's cached model. It also copies the same value into the account self-service
 * data model, loading that model for the site if none is cached. The AGPasswordOptions action
 * reads IsChangePasswordAllowed after the dialog closes to decide whether anything changed.
 */
using System;
using System.Windows.Threading;
using Obrotro.DeliveryServices.Admin.Authentication.AccountSelfService.Extension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.AccountSelfService.Extension.Models;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Commands;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.AGPasswordOptions
{
    /// <summary>
    ///  This is the ViewModel initializer and supporter for the AG password options dialog control
    /// </summary>
    public class AGPasswordOptionsViewModel : ExplicitCommonViewModelBase
    {
        public bool IsChangePasswordAllowed { get; set; }
        private readonly AccountSelfServiceBL accountSelfServiceBL;
        
        public AGPasswordOptionsViewModel(IExplicitCommonBL explicitBL, IMessageBoxProvider messageBoxProvider)
            : base(explicitBL, messageBoxProvider)
        {
            // The self-service BL comes from the IoC container rather than from the constructor
            // arguments.
            accountSelfServiceBL = IoC.Resolve<AccountSelfServiceBL>();
          }

        public override void SetExplicitCommonModel(Models.ExplicitCommonModel explicitCommonModel)
        {
            if (explicitCommonModel == null)
            {
                throw new ArgumentNullException("explicitCommonModel");
            }

            this.DataModel = explicitCommonModel;
            

            //Set Password option values to current settings
            IsChangePasswordAllowed = (explicitCommonModel.PasswordOptions.AllowUserToChangePassword == PasswordChangeOption.Always);
        }

        protected override void SaveChangesInternal()
        {
            Logger.TraceInfo("PasswordOptionsViewModel.SaveChanges");
            var changePasswordPermission = IsChangePasswordAllowed ? PasswordChangeOption.Always : PasswordChangeOption.Never;
            // Writes into the BL's cached model rather than this.DataModel; the actions pass the
            // BL's cached object, so both are normally the same.
            ExplicitCommonBL.DataModel.PasswordOptions.AllowUserToChangePassword = changePasswordPermission;

            // Getting this from here, since when the dialog is opened we will not be able to check the password
            // change option using the radio button.
            var accountSelfServiceDataModel = accountSelfServiceBL.DataModel ?? accountSelfServiceBL.GetDataModel(ExplicitCommonBL.DataModel.IisSiteDetails);
            // For example, a ticked box gives Always, and this flag becomes true; an unticked box
            // gives Never, and the flag becomes false.
            accountSelfServiceDataModel.AllowAlwaysChangePassword = ExplicitCommonBL.DataModel.PasswordOptions.AllowUserToChangePassword == PasswordChangeOption.Always;
        }
    }
   
}
