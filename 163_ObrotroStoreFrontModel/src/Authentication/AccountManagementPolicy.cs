using Obrotro.StoreFrontConfiguration;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.StoreFrontConfiguration.Model;

// ReSharper disable CheckNamespace
namespace Obrotro.StoreFront.Model.Authentication
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// CLass holding information about the account management poilicy for a store.
    /// </summary>
    public class AccountManagementPolicy : IConfigObject
    {
        /// <summary>
        /// Gets or sets a value indicating whether [allowunlock account]
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [allow unlock account]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowUnlockAccount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow reset password]
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [allow reset password]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowResetPassword { get; set; }
        /// <summary>
        /// Both members are bools, so this copy is complete and independent of the original.
        /// </summary>
        public AccountManagementPolicy Clone()
        {
            return new AccountManagementPolicy() { AllowResetPassword = AllowResetPassword, AllowUnlockAccount = AllowUnlockAccount };
        }
    }


}
