/*
 * Holds the two account self-service switches that are fixed at construction. Password reset is
 * enabled only when users may always change their own password.
 */
using System.CodeDom.Compiler;
using System.Configuration;
using System.Runtime.CompilerServices;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration
{
	public class AccountManagementPolicy
	{

		public AccountManagementPolicy(AllowPasswordChangeValue allowPasswordChange, bool allowUnlockAccount, bool allowResetPassword)
		{
            // Example: ExpiredOnly with allowResetPassword true gives false; Always with true
            // gives true.
            this.ResetPasswordAllowed = allowPasswordChange == AllowPasswordChangeValue.Always && allowResetPassword;
            this.UnlockAccountAllowed = allowUnlockAccount;
		}
        public bool UnlockAccountAllowed { get; private set; }

        public bool ResetPasswordAllowed { get; private set; }
	}
}
