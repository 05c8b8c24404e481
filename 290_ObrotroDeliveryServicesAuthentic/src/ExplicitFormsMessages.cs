/*
 * Holds the localisation keys that the explicit forms look up. Each key is built once, when the
 * type is initialised, by putting the shared bundle prefix in front of a bare resource name.
 * BaseName feeds ResourceBundle, and ResourceBundle feeds every key below it, so the fields depend
 * on being initialised in textual order. Forms pass these keys along, for example to a failure
 * message form, instead of building the strings themselves. Every member is static and read-only,
 * so nothing changes after initialisation.
 */
#region


#endregion

namespace Obrotro.DeliveryServices.Authentication.Explicit.FormsCommon
{
    /// <summary>
    /// The members are static readonly fields rather than constants, so their values are computed
    /// at run time and cannot be used as attribute arguments or switch case labels.
    /// </summary>
    public static class ExplicitFormsMessages
    {
        /// <summary>
        /// Changing this name changes the prefix of every key below, and also of literal copies of
        /// the prefix elsewhere, such as the radio button keys in the task selection form.
        /// </summary>
        public static readonly string BaseName = "ExplicitFormsCommon";
        /// <summary>
        /// Yields "ExplicitFormsCommon:", so UsernameLabelKey becomes
        /// "ExplicitFormsCommon:UsernameLabel". Static initialisers run top to bottom. If this
        /// field were moved below a key, that key would be built while ResourceBundle is still
        /// null, and string.Concat treats null as empty, giving a bare "UsernameLabel".
        /// </summary>
        public static readonly string ResourceBundle = string.Concat(BaseName, ":");

        // localisation keys
        public static readonly string UsernameLabelKey = string.Concat(ResourceBundle, "UsernameLabel");
        public static readonly string DomainUserLabelKey = string.Concat(ResourceBundle, "DomainUserLabel");
        public static readonly string PasswordLabelKey = string.Concat(ResourceBundle, "PasswordLabel");
        public static readonly string DomainLabelKey = string.Concat(ResourceBundle, "DomainLabel");
        public static readonly string SaveCredentialsLabelKey = string.Concat(ResourceBundle, "SaveCredentialsLabel");
        public static readonly string LoginButtonTextKey = string.Concat(ResourceBundle, "LoginButtonText");
        public static readonly string OldPasswordLabelKey = string.Concat(ResourceBundle, "OldPasswordLabel");
        public static readonly string NewPasswordLabelKey = string.Concat(ResourceBundle, "NewPasswordLabel");
        public static readonly string ConfirmPasswordLabelKey = string.Concat(ResourceBundle, "ConfirmPasswordLabel");

        public static readonly string DomainUserAssistiveTextKey = string.Concat(ResourceBundle, "DomainUserAssistiveText");

        /// <summary>
        /// Heading keys carry a Text suffix in the resource name that the field name leaves out,
        /// e.g. "ExplicitFormsCommon:ChangePasswordHeadingText".
        /// </summary>
        public static readonly string ChangePasswordHeadingKey = string.Concat(ResourceBundle, "ChangePasswordHeadingText");
        public static readonly string ChangeExpiredPasswordHeadingKey =
            string.Concat(ResourceBundle, "ChangeExpiredPasswordHeadingText");

        /// <summary>
        /// The field name and the resource name differ here: the resource is
        /// MustChangeExpiredPasswordInfoText, so search by the string, not the field name, when
        /// editing resources.
        /// </summary>
        public static readonly string ChangeExpiredPasswordInfoKey = string.Concat(ResourceBundle, "MustChangeExpiredPasswordInfoText");
        public static readonly string ChangePasswordInfoKey = string.Concat(ResourceBundle, "ChangePasswordInfoText");
        public static readonly string ChangePasswordButtonTextKey = string.Concat(ResourceBundle, "ChangePasswordButtonText");
        public static readonly string ChangePasswordFailedErrorTextKey = string.Concat(ResourceBundle, "ChangePasswordFailedErrorText");
        /// <summary>
        /// This one resolves to ChangePasswordConfirmDifferentErrorText, which again does not match
        /// the field name.
        /// </summary>
        public static readonly string ChangePasswordMismatchErrorTextKey = string.Concat(ResourceBundle, "ChangePasswordConfirmDifferentErrorText");
        public static readonly string ChangePasswordConfirmButtonTextKey = string.Concat(ResourceBundle, "ChangePasswordConfirmButtonText");

        public static readonly string ChangePasswordConfirmTextKey = string.Concat(ResourceBundle, "ChangePasswordConfirmText");
        public static readonly string LoginFailedErrorTextKey = string.Concat(ResourceBundle, "LoginFailedErrorText");
        public static readonly string CancelButtonTextKey = string.Concat(ResourceBundle, "CancelButtonText");
        public static readonly string FailureMessageConfirmButtonTextKey = string.Concat(ResourceBundle, "FailureMessageConfirmButtonText");
        public static readonly string NotPossibleToChangeBlankPasswordTextKey =string.Concat(ResourceBundle, "NotPossibleToChangeBlankPasswordText");
        public static readonly string ElectiveChangePasswordRequiresPasswordKey =string.Concat(ResourceBundle, "ElectiveChangePasswordRequiresPassword");

        public static readonly string MissingRequiredFieldsKey = string.Concat(ResourceBundle, "MissingRequiredFields");

        //Self-service messages
        public static readonly string SelfServiceNotAllowed = string.Concat(ResourceBundle, "SelfServiceNotAllowed");
        /// <summary>
        /// The self-service fields drop the Key suffix, but they are built the same way and are
        /// localisation keys too.
        /// </summary>
        public static readonly string AccountUnlockFailed = string.Concat(ResourceBundle, "AccountUnlockFailed");
        public static readonly string ResetPasswordFailed = string.Concat(ResourceBundle, "ResetPasswordFailed");
        public static readonly string ChangePasswordNewInvalid = string.Concat(ResourceBundle, "ChangePasswordNewInvalid");
        public static readonly string MistypedCredentialsOrNotAllowed = string.Concat(ResourceBundle, "MistypedCredentialsOrNotAllowed");

        public static readonly string ChangePasswordLogicErrorWrongExplicitBLKey =
            string.Concat(ResourceBundle, "ChangePasswordLogicErrorWrongExplicitBL");
        public static readonly string UnknownFailureTextKey = string.Concat(ResourceBundle, "UnknownFailureText");

        public static readonly string MissingSelfServiceAccountManagementFormFactoryKey =
            string.Concat(ResourceBundle, "MissingSelfServiceAccountManagementFormFactoryText");

        public static readonly string SelfServiceAccountManagementFormNotCreatedKey =
            string.Concat(ResourceBundle, "SelfServiceAccountManagementFormNotCreatedText");

        public static readonly string HttpsRequiredForAccountSelfServiceKey =
            string.Concat(ResourceBundle, "HttpsRequiredForAccountSelfService");
    }
}
