/*
 * Defines the numeric error codes returned to clients and the JSON key, status and header strings
 * shared by the request model and the responses.
 */
namespace Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Utils
{
    /// <summary>
    /// The values run from 4001 to 4016 in steps of one, and the int base lets each be written into
    /// the response as a number.
    /// </summary>
    public enum VpnErrCode : int
    {
        InvalidCredentials = 4001,
        LoginNotPermitted = 4002,
        ServerTimeout = 4003,
        SystemError = 4004,
        SocketError = 4005,
        BadUserFormat = 4006,
        BadpasswordFormat = 4007,
        PasswordMismatch = 4008,     // Password does not match old password.
        UserNotFound = 4009,
        RestrictedLoginHours = 4010,
        AccountDisabled = 4011,
        PasswordExpired = 4012,
        NoDialInPermission = 4013,     // No dial-In permission.
        ErrorChangingPassword = 4014,    // Error in changing the password.
        AccountLocked = 4015,
        CouldNotUpdatePassword = 4016,
    }

    public static class Constants
    {
        public const string JsonMediaType = "application/json";
        /// <summary>
        /// Keys read from the incoming JSON request body; searchGC selects a global catalog search
        /// for the directory claim.
        /// </summary>
        public const string JsonKeyUsername = "username";
        public const string JsonKeyPassword = "password";
        public const string JsonKeyNewPassword = "newpassword";
        public const string JsonKeySearchGlobalCatalog = "searchGC";

        /// <summary>
        /// Keys written to the JSON response; the VPN error code goes under the NSC_VPNERR key.
        /// </summary>
        public const string JsonKeyStatus = "status";
        public const string JsonKeyUPN = "userPrincipalName";
        public const string JsonKeyGroups = "groups";
        public const string JsonKeyError = "logError";
        public const string JsonKeyVpnErrCode = "NSC_VPNERR";
        public const string JsonKeyPasswordExpiryDays = "passwordExpiry";
        public const string JsonKeyCanChangePassword = "canChangePassword";
        public const string JsonKeyMustChangePassword = "mustChangePassword";

        public const string JsonStatusSuccess = "success";
        public const string JsonStatusFailure = "failure";

        // Header used to control the request body encryption method
        public const string KeyExchangeHeader = "X-Obrotro-KeyExchange";
        /// <summary>
        /// The header value that selects no body encryption.
        /// </summary>
        public const string KeyExchangeNone = "ObrotroNone";
    }
}
