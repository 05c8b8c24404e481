/*
 * Edits whether users may change their passwords and how far ahead they are reminded before a
 * password expires. SetExplicitCommonModel loads a model into an enable flag, the selected change
 * and reminder options, and a reminder number with Days or Weeks units. ValidateInternal checks
 * that number. SaveChangesInternal writes everything back to ExplicitCommonBL.DataModel, not to
 * the DataModel stored on load, and sets AllowAlwaysChangePassword on the account self-service
 * data model. Loading has to run before validation or saving, because both dereference the
 * selected options, which start out null.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Authentication.AccountSelfService.Extension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Dialogs.PasswordOptions
{
    public class PasswordOptionsViewModel : ExplicitCommonViewModelBase
    {
        private PasswordChangeOptionType selectedPasswordChangeOption;
        private PasswordExpiryWarningOptionType selectedPasswordExpiryWarningOption;
        private PasswordExpiryWarningUnits passwordExpiryWarningUnits = PasswordExpiryWarningUnits.Days;
        private int passwordExpiryWarningNumber;

        /// <summary>
        /// Resolved from IoC in the constructor and used only when saving.
        /// </summary>
        private readonly AccountSelfServiceBL accountSelfServiceBL;

        public PasswordOptionsViewModel(IExplicitCommonBL explicitBL, IMessageBoxProvider messageBoxProvider)
            : base(explicitBL, messageBoxProvider)
        {
            // Each instance gets its own list, but its entries are the shared static objects, so
            // the options chosen on load are the very items held in this list.
            PasswordChangeOptions = new List<PasswordChangeOptionType>();
            PasswordChangeOptions.AddRange(PasswordChangeOptionType.PasswordChangeOptions);

            PasswordExpiryWarningOptions = new List<PasswordExpiryWarningOptionType>();
            PasswordExpiryWarningOptions.AddRange(PasswordExpiryWarningOptionType.PasswordExpiryWarningOptions);

            // ValidateInternal accepts 1 to 1000 inclusive, and the same bounds are formatted into
            // the error message.
            PasswordExpiryWarningNumberMinValue = 1;
            PasswordExpiryWarningNumberMaxValue = 1000;
            PasswordExpiryWarningNumberValidationError = string.Format(Properties.Resources.PasswordOptionsFormControl_RemindBeforeExpiry_RemindUsers_ValidationError, PasswordExpiryWarningNumberMinValue, PasswordExpiryWarningNumberMaxValue);

            accountSelfServiceBL = IoC.Resolve<AccountSelfServiceBL>();
        }

        public List<PasswordChangeOptionType> PasswordChangeOptions { get; private set; }

        private bool isChangePasswordEnabled;
        /// <summary>
        /// Raises no change notification. Loading derives it from whether the stored option is
        /// Never, and saving maps false back to Never.
        /// </summary>
        public bool IsChangePasswordEnabled
        {
            get
            {
                return isChangePasswordEnabled;
            }
            set
            {
                isChangePasswordEnabled = value;
            }
        }

        public PasswordChangeOptionType SelectedPasswordChangeOption
        {
            get
            {
                return selectedPasswordChangeOption;
            }
            set
            {
                // A null assignment is ignored, so the previous selection stays.
                if (value == null)
                {
                    return;
                }
                // Matching is by Type, so an equal option from another instance neither replaces
                // the field nor notifies.
                if ((selectedPasswordChangeOption != null) && (selectedPasswordChangeOption.Type == value.Type))
                {
                    return;
                }
                selectedPasswordChangeOption = value;
                InvokePropertyChanged("SelectedPasswordChangeOption");
            }
        }

        public List<PasswordExpiryWarningOptionType> PasswordExpiryWarningOptions { get; private set; }

        public PasswordExpiryWarningOptionType SelectedPasswordExpiryWarningOption
        {
            get
            {
                return selectedPasswordExpiryWarningOption;
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                if ((selectedPasswordExpiryWarningOption != null) && (selectedPasswordExpiryWarningOption.Type == value.Type))
                {
                    return;
                }
                selectedPasswordExpiryWarningOption = value;
                InvokePropertyChanged("SelectedPasswordExpiryWarningOption");
            }
        }

        /// <summary>
        /// No range check here; out-of-range numbers are caught only by ValidateInternal.
        /// </summary>
        public int PasswordExpiryWarningNumber
        {
            get
            {
                return passwordExpiryWarningNumber;
            }
            set
            {
                passwordExpiryWarningNumber = value;
                InvokePropertyChanged("PasswordExpiryWarningNumber");
            }
        }

        public int PasswordExpiryWarningNumberMinValue { get; private set; }
        public int PasswordExpiryWarningNumberMaxValue { get; private set; }
        public string PasswordExpiryWarningNumberValidationError { get; private set; }

        public PasswordExpiryWarningUnits PasswordExpiryWarningUnits
        {
            get
            {
                return passwordExpiryWarningUnits;
            }
            set
            {
                passwordExpiryWarningUnits = value;
                InvokePropertyChanged("PasswordExpiryWarningUnits");
            }
        }

        public override void SetExplicitCommonModel(ExplicitCommonModel explicitCommonModel)
        {
            if (explicitCommonModel == null)
            {
                throw new ArgumentNullException("explicitCommonModel");
            }

            DataModel = explicitCommonModel;

            // Never means disabled; ExpiredOnly and Always mean enabled.
            IsChangePasswordEnabled = explicitCommonModel.PasswordOptions.AllowUserToChangePassword != PasswordChangeOption.Never;

            // Never has no list entry, so SetPasswordChangeOptionType shows ExpiredOnly for it
            // while the flag carries the disabled state.
            SetPasswordChangeOptionType(explicitCommonModel.PasswordOptions.AllowUserToChangePassword);
            SetPasswordExpiryWarningOptionType(explicitCommonModel.PasswordOptions.PasswordExpiryWarningOption);


            var totalNumberOfDaysToExpire = explicitCommonModel.PasswordOptions.PasswordExpiryWarningPeriod;
            // Whole weeks are shown as weeks: 14 becomes 2 Weeks, 10 stays 10 Days, and 0 stays 0
            // Days because of the greater-than-zero test.
            PasswordExpiryWarningUnits = ((totalNumberOfDaysToExpire > 0) && ((totalNumberOfDaysToExpire % 7) == 0)) ? PasswordExpiryWarningUnits.Weeks : PasswordExpiryWarningUnits.Days;
            // Reads the units set on the line above, so this line must come after it.
            PasswordExpiryWarningNumber = (PasswordExpiryWarningUnits == PasswordExpiryWarningUnits.Weeks) ? (totalNumberOfDaysToExpire/7) : totalNumberOfDaysToExpire;
        }

        private void SetPasswordChangeOptionType(PasswordChangeOption passwordChangeOption)
        {
            // Never and ExpiredOnly both select the ExpiredOnly entry; any other value leaves the
            // selection as it was.
            switch (passwordChangeOption)
            {
                case PasswordChangeOption.Always:
                    SelectedPasswordChangeOption = PasswordChangeOptionType.ForPasswordChangeOptionType(PasswordChangeOption.Always);
                    break;
                case PasswordChangeOption.ExpiredOnly:
                case PasswordChangeOption.Never:
                    SelectedPasswordChangeOption = PasswordChangeOptionType.ForPasswordChangeOptionType(PasswordChangeOption.ExpiredOnly);
                    break;
            }
        }

        private void SetPasswordExpiryWarningOptionType(PasswordExpiryWarningOption passwordExpiryWarningOption)
        {
            // Each of the three known values selects its own entry; any other value leaves the
            // selection unchanged.
            switch (passwordExpiryWarningOption)
            {
                case PasswordExpiryWarningOption.Never:
                    SelectedPasswordExpiryWarningOption = PasswordExpiryWarningOptionType.ForPasswordExpiryWarningOptionType(PasswordExpiryWarningOption.Never);
                    break;
                case PasswordExpiryWarningOption.Windows:
                    SelectedPasswordExpiryWarningOption = PasswordExpiryWarningOptionType.ForPasswordExpiryWarningOptionType(PasswordExpiryWarningOption.Windows);
                    break;
                case PasswordExpiryWarningOption.Custom:
                    SelectedPasswordExpiryWarningOption = PasswordExpiryWarningOptionType.ForPasswordExpiryWarningOptionType(PasswordExpiryWarningOption.Custom);
                    break;
            }
        }

        protected override void ValidateInternal()
        {
            // Reset first so that a failure from an earlier run does not remain once the input is
            // fixed.
            IsValid = true;
            InvalidReason = null;

            // The number matters only for Always combined with Custom, so 0 with ExpiredOnly
            // passes. Both selections must be non-null here.
            if ((SelectedPasswordChangeOption.Type == PasswordChangeOption.Always) &&
                (SelectedPasswordExpiryWarningOption.Type == PasswordExpiryWarningOption.Custom))
            {
                // 1000 passes, while 1001 and 0 fail with the preformatted message.
                if ((PasswordExpiryWarningNumber < PasswordExpiryWarningNumberMinValue) || (PasswordExpiryWarningNumber > PasswordExpiryWarningNumberMaxValue))
                {
                    IsValid = false;
                    InvalidReason = PasswordExpiryWarningNumberValidationError;
                }
            }
        }

        protected override void SaveChangesInternal()
        {
            Logger.TraceInfo("PasswordOptionsViewModel.SaveChanges");

            if (!IsChangePasswordEnabled)
            {
                ExplicitCommonBL.DataModel.PasswordOptions.AllowUserToChangePassword = PasswordChangeOption.Never;
            }
            
            // When disabled, Never is stored whatever option is selected; when enabled, the
            // selected Type is stored.
            ExplicitCommonBL.DataModel.PasswordOptions.AllowUserToChangePassword = IsChangePasswordEnabled ? SelectedPasswordChangeOption.Type : PasswordChangeOption.Never;
            // Stored even when password changing is disabled.
            ExplicitCommonBL.DataModel.PasswordOptions.PasswordExpiryWarningOption = SelectedPasswordExpiryWarningOption.Type;

            // Inverse of the load conversion: 2 Weeks is saved as 14 days, and 10 Days as 10.
            var totalNumberOfDaysToExpire = (PasswordExpiryWarningUnits == PasswordExpiryWarningUnits.Weeks) ? (PasswordExpiryWarningNumber*7) : PasswordExpiryWarningNumber;
            ExplicitCommonBL.DataModel.PasswordOptions.PasswordExpiryWarningPeriod = totalNumberOfDaysToExpire;

            // Reuses the account self-service model that BL already holds, or fetches one for the
            // site in ExplicitCommonBL.DataModel.IisSiteDetails.
            var accountSelfServiceDataModel = accountSelfServiceBL.DataModel ?? accountSelfServiceBL.GetDataModel(ExplicitCommonBL.DataModel.IisSiteDetails);
            // True only when Always was stored; ExpiredOnly and Never both give false.
            accountSelfServiceDataModel.AllowAlwaysChangePassword =
                ExplicitCommonBL.DataModel.PasswordOptions.AllowUserToChangePassword ==
                PasswordChangeOption.Always;
        }
    }
}
