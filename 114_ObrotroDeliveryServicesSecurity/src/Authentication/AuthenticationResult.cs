namespace Obrotro.DeliveryServices.Security.Authentication
{
    /// <summary>
    /// Structure containing the result of the User Login authentication call
    /// </summary>
    public class AuthenticationResult
    {
        public AuthenticationResult()
        {
            // A new result starts out as failed with empty user info, so a result that is never
            // filled in does not count as success.
            this.AuthenticationStatus = AuthenticationStatus.Failed;
            this.PasswordInfo = new UserPasswordInfo();
            this.UserInfo = new UserInfo { UserIdentity = string.Empty, Password = string.Empty };
        }
        /// <summary>
        /// Gets or Sets the Status of the user login
        /// </summary>
        public AuthenticationStatus AuthenticationStatus { get; set; }

        /// <summary>
        /// Gets or Sets the Windows error code if login fails
        /// </summary>
        public int WindowsErrorCode { get; set; }

        /// <summary>
        /// Gets or Sets the password expiry information
        /// </summary>
        public UserPasswordInfo PasswordInfo { get; set; }

        /// <summary>
        /// Gets or Sets the information/details of a logged in user.
        /// This will be populated only when login is successful
        /// </summary>
        public UserInfo UserInfo { get; set; }

        /// <summary>
        /// Returns if authentication was successful.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsSuccess()
        {
            return IsSuccess(this.AuthenticationStatus);
        }


        /// <summary>
        /// Returns if authentication was successful.
        /// </summary>
        /// <param name="status">The status to check</param>
        /// <returns></returns>
        public static bool IsSuccess(AuthenticationStatus status)
        {
            // Signing in during the password expiry period still counts as success.
            return (status == AuthenticationStatus.Success ||
                status == AuthenticationStatus.SuccessInExpiryPeriod);
        }
    }
}
