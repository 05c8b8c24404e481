using Obrotro.DeliveryServices.Security.Authentication;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Authentication
{
    public class PnaAuthenticationResult
    {
        public AuthenticationStatus AuthenticationStatus { get; set; }

        public UserInfo UserInfo { get; set; }

        public virtual bool IsSuccess()
        {
            return IsSuccess(AuthenticationStatus);
        }

        public static bool IsSuccess(AuthenticationStatus status)
        {
            // A password-expiry warning still counts as a successful logon.
            return (status == AuthenticationStatus.Success ||
                    status == AuthenticationStatus.SuccessInExpiryPeriod);
        }

        /// <summary>
        /// Use this method to determine if the password is expired. Indicates the user has the option of requesting a new password using the ChangePassword controller method.
        /// </summary>
        public virtual bool IsExpired()
        {
            return IsExpired(AuthenticationStatus);
        }

        public static bool IsExpired(AuthenticationStatus status)
        {
            // Both expired states are reported as expired, whether or not a change is forced.
            return (status == AuthenticationStatus.FailedSecretExpired
                || status == AuthenticationStatus.FailedChangeExpiredSecret);
        }
    }
}
