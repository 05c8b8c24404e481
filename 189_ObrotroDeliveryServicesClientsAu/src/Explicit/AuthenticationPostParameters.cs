/*
 * Names of the form fields and buttons posted during explicit login. FormsExplicitParser matches
 * credential ID elements against these strings, so changing one changes which forms are
 * recognised.
 */
namespace Obrotro.DeliveryServicesClients.Authentication.Explicit
{
    public class AuthenticationPostParameters
    {
        public const string OLD_PASSWORD = "oldPassword";
        public const string NEW_PASSWORD = "newPassword";
        public const string CONFIRM_PASSWORD = "confirmPassword";
        public const string USER_NAME = "username";
        public const string PASSWORD = "password";
        public const string STATE_CONTEXT = "StateContext";
        public const string BUTTON = "button";
        public const string LOGIN_BUTTON = "loginBtn";
        public const string CHANGE_PASSWORD_BUTTON = "ChangePasswordBtn";
        public const string CHANGE_PASSWORD_CONFIRM_BUTTON = "ChangePasswordConfirmBtn";
    }
}
