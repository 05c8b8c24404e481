using Obrotro.DeliveryServices.MessageBroker.ReceiverAdminService.DataContracts;
using Obrotro.StoreFrontConfiguration.Model;

// ReSharper disable CheckNamespace
namespace Obrotro.StoreFront.Model.Authentication
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Class holding the information about available account self services for the factory.
    /// </summary>
    public class AccountSelfServiceSummary
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AccountSelfServiceSummary"/> class.
        /// </summary>
        /// <param name="accountSelfServiceFactoryName">Name of the account self service factory.</param>
        /// <param name="allowResetPassword">if set to <c>true</c> [allow reset password].</param>
        /// <param name="allowUnlockAccount">if set to <c>true</c> [allow unlock account].</param>
        /// <param name="allowChangePassword">Whether and when the user may change the password.</param>
        public AccountSelfServiceSummary(string accountSelfServiceFactoryName, bool allowResetPassword, bool allowUnlockAccount, PasswordChange allowChangePassword)
        {
            // The values can only be set here; a changed policy needs a new summary. The arguments
            // are stored without checks.
            AccountSelfServiceFactoryName = accountSelfServiceFactoryName;
            AllowResetPassword = allowResetPassword;
            AllowUnlockAccount = allowUnlockAccount;
            AllowChangePassword = allowChangePassword;
        }

        /// <summary>
        /// Gets the name of the account self service factory.
        /// </summary>
        /// <value>
        /// The name of the account self service factory.
        /// </value>
        public string AccountSelfServiceFactoryName { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [allow reset password].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow reset password]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowResetPassword { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [allow unlock account].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [allow unlock account]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowUnlockAccount { get; private set; }

        /// <summary>
        /// Indicates whether and when the user has a choice to change password.
        /// </summary>
        /// <value>The password change option.</value>
        public PasswordChange AllowChangePassword { get; private set; }
    }
}
