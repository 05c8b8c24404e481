/*
 * Runs explicit username/password authentication and password management against a pluggable
 * IExplicitAuthenticator, applying settings-driven policy before and after each call. Authenticate
 * parses the credentials, enforces domain and complexity rules, calls the authenticator, then
 * rewrites its result: expired passwords become FailedChangeExpiredSecret when change is allowed,
 * other failures may be masked, and successes may carry an expiry warning. A
 * FailedChangeExpiredSecret result arms ExpiredUserInfo, which ChangeExpiredPassword needs, so
 * that call must follow such an Authenticate on the same instance. Each change method runs a
 * Verify step that returns null to proceed or a failure result, then masks the authenticator's
 * answer through SecurePasswordResult.
 */
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Exceptions;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;
using Obrotro.DeliveryServices.Security.Authentication.Exceptions;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using System;
using System.Linq;

using Obrotro.DeliveryServices.Authentication.Explicit.Core.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core
{
	public class ExplicitBL : IExplicit
	{
        /// <summary>
        /// Stored without a null check; AuthenticatorSupportsAccountManagement is the only member
        /// here that tests it for null, and the others call straight through it.
        /// </summary>
        protected readonly IExplicitAuthenticator Authenticator;

        public ExplicitBL(ExplicitSettings explicitSettings, AuthenticationSettings authenticationSettings,
            IExplicitAuthenticator explicitAuthenticator)
        {
            if (explicitSettings == null)
            {
                TraceHelper.Tracer.WriteError("ExplicitBase: explicitSettings is null!");
                throw new ArgumentNullException("explicitSettings");
            }

            if (authenticationSettings == null)
            {
                TraceHelper.Tracer.WriteError("ExplicitBase: authenticationSettings is null!");
                throw new ArgumentNullException("authenticationSettings");
            }

            Settings = explicitSettings;
            AuthenticationSettings = authenticationSettings;

            Authenticator = explicitAuthenticator;
            AccountManagementPolicy = explicitSettings.AccountManagementPolicy;

            // Built once from the same settings object, so these flags and the direct
            // AllowUserPasswordChange checks in the Verify methods read the same value.
            ChangePasswordPolicy = new ChangePasswordPolicy(explicitSettings);
        }

        /// <summary>
        /// Set only when Authenticate yields FailedChangeExpiredSecret, and cleared by ClearState,
        /// which Authenticate calls first; a failed expired-password change keeps it armed for a
        /// retry, a successful one clears it.
        /// </summary>
        protected UserInfo ExpiredUserInfo { get; set; }
        /// <summary>
        /// Set after a successful expired-password change and not reset by ClearState, so later
        /// Authenticate calls on this instance stop asking the authenticator for expiry information
        /// (see ObtainExpiryInfo).
        /// </summary>
        protected bool ExpiredPasswordChanged { get; set; }

        public ExplicitSettings Settings { get; private set; }
        public AuthenticationSettings AuthenticationSettings { get; private set; }

        /// <summary>
        /// Identity of the user waiting for an expired-password change, or an empty string when
        /// nothing is armed.
        /// </summary>
        public virtual string ExpiredUser
		{
			get
			{
				if (ExpiredUserInfo != null)
				{
					return ExpiredUserInfo.UserIdentity;
				}
				return string.Empty;
			}
		}

        /// <summary>
        /// Clears the internal state of the ExplicitBL.  Implementations that wish to have additional state
        /// are required to override this method.
        /// </summary>
        public virtual void ClearState()
		{
			ExpiredUserInfo = null;
		}

        /// <summary>
        /// Reports false when no authenticator was supplied instead of throwing.
        /// </summary>
        public bool AuthenticatorSupportsAccountManagement
		{
			get
			{
                return Authenticator != null && Authenticator.SupportsAccountManagement;
			}
		}

        public AccountManagementPolicy AccountManagementPolicy { get; private set; }

        /// <summary>
        /// Length is the only rule: a non-empty password always passes and an empty one passes only
        /// with AllowZeroLengthPassword; password must be non-null.
        /// </summary>
        public virtual bool PasswordMeetsComplexity(string password)
        {
            return password.Length > 0 || Settings.AllowZeroLengthPassword;
        }

        public virtual AuthenticationResult Authenticate(string userName, string domain, string password)
        {
            UserInfo userInfo = null;
            try
            {
                // Clearing first drops any previously armed expired user, whatever this attempt
                // returns.
                ClearState();
                userInfo = UserInfo.Parse(userName, domain, DefaultDomain, password, false);

                // Domain and complexity rules run before the authenticator, so rule failures never
                // reach it; each throws an exception that a catch block below maps to a status.
                PerformDomainRestriction(userInfo);
                PerformPasswordComplexityCheck(userInfo);
                // ObtainExpiryInfo tells the authenticator whether to gather expiry data;
                // ProcessAuthenticationResult then remaps and masks the raw result.
                var result = ProcessAuthenticationResult(Authenticator.Authenticate(userInfo, ObtainExpiryInfo));

                // Only the FailedChangeExpiredSecret status, produced when policy allows changing expired
                // passwords, arms ChangeExpiredPassword; FailedSecretExpired leaves it
                // unarmed.
                if (result.AuthenticationStatus == AuthenticationStatus.FailedChangeExpiredSecret)
                {
                    ExpiredUserInfo = result.UserInfo;
                }

                return result;
            }
            catch (BlankUsernameException)
            {
                // userInfo is still null here when UserInfo.Parse itself threw, so these failure
                // results may carry a null UserInfo.
                return new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.FailedBlankUsername, UserInfo = userInfo };
            }
            catch (InvalidDomainException)
            {
                return new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.FailedInvalidDomain, UserInfo = userInfo };
            }
            catch (MissingDomainException)
            {
                return new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.FailedMissingDomain, UserInfo = userInfo };
            }
            catch (InvalidCredentialsFormatException)
            {
                return new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.FailedInvalidCredentialFormat, UserInfo = userInfo };
            }
            catch (PasswordComplexityException)
            {
                return new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.FailedPasswordComplexity, UserInfo = userInfo };
            }
            catch (ExplicitAuthenticationException)
            {
                // Exceptions of types not caught above propagate to the caller.
                return new AuthenticationResult { AuthenticationStatus = AuthenticationStatus.Failed, UserInfo = userInfo };
            }
        }

        public UnlockAccountResult UnlockAccount(UserInfo userInfo)
        {
            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }

            // When policy forbids unlocking, FailedForbidden is returned without calling the
            // authenticator; otherwise the authenticator's result is returned unmasked.
            if (!AccountManagementPolicy.UnlockAccountAllowed)
            {
                return new UnlockAccountResult
                {
                    UnlockAccountStatus = UnlockAccountStatus.FailedForbidden
                };
            }

            return Authenticator.UnlockAccount(userInfo);
        }

        /// <summary>
        /// Throws InvalidDomainException when Settings.Domains is non-empty and the user's domain,
        /// or the UPN suffix when there is no domain form, is not in it. Example: with Domains
        /// {CORP}, corp\alice passes, a UPN whose UpnSuffix is other.com throws, and a plain alice
        /// passes because there is nothing to compare.
        /// </summary>
        public void PerformDomainRestriction(UserInfo UserInfo)
        {
            if (Settings.Domains.Count == 0)
            {
                return;
            }

            // Determine what the provided Domain string is to match against
            // Options are:
            // myDomain\user
            // user@upn.suffix
            var domainMatch = UserInfo.IsDomainUserName ?
                UserInfo.Domain :
                UserInfo.IsUserPrincipalName ?
                UserInfo.UpnSuffix :
                null;

            // If there is no domain name/suffix then no match can be performed.
            if (string.IsNullOrEmpty(domainMatch))
            {
                return;
            }

            // FirstOrDefault yields null when no entry matches, and the IsNullOrEmpty test below
            // treats that as a failure.
            var matches = Settings.Domains.FirstOrDefault(DomainMatches(domainMatch));
            if (string.IsNullOrEmpty(matches))
            {
                throw new InvalidDomainException(
                    string.Format(Properties.Resources.FailedDomainRestrictionFormat, UserInfo.Domain));
            }
        }

        /// <summary>
        /// Builds the predicate used with FirstOrDefault; the ordinal ignore-case comparison lets
        /// CORP and corp match without applying culture rules.
        /// </summary>
        private static Func<string, bool> DomainMatches(string test)
        {
            return (d) => string.Compare(d, test, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Reflects the state of password changing based on policy
        /// </summary>
        public ChangePasswordPolicy ChangePasswordPolicy { get; private set; }

        /// <summary>
        /// Only valid after an Authenticate that returned FailedChangeExpiredSecret; otherwise throws
        /// InvalidOperationException.
        /// </summary>
        public virtual ChangePasswordResult ChangeExpiredPassword(string oldPassword, string newPassword)
		{
			if (ExpiredUserInfo == null)
			{
                TraceHelper.Tracer.WriteError("ExplicitBL ChangeExpiredPassword: ExpiredAccessToken is null");
				throw new InvalidOperationException(ExplicitCoreMessages.InvalidAuthenticationState);
			}

			try
			{
                // Verify returns null to go ahead or a failure result; only in the null case is
                // the authenticator called, and its answer is masked by SecurePasswordResult.
                ChangePasswordResult result = VerifyChangeExpiredPassword(ExpiredUserInfo, oldPassword, newPassword);

                result = result ?? SecurePasswordResult(Authenticator.ChangePassword(ExpiredUserInfo, oldPassword,
                    newPassword));

                if (!result.IsSuccess())
                {
                    return result;
                }

                // Success disarms the expired user, so calling again without a new Authenticate
                // throws InvalidOperationException, and sets ExpiredPasswordChanged so the next
                // Authenticate skips expiry info.
                ClearState();
                ExpiredPasswordChanged = true;
                return result;
			}
			catch (ExplicitAuthenticationException e)
			{
                // This exception is already of the right type, so it is rethrown unchanged, while
                // any other exception is wrapped below with ChangePasswordFailed; the
                // InvalidOperationException above is thrown outside the try and is not wrapped.
                TraceHelper.Tracer.WriteInformation("ExplicitBL ChangeExpiredPassword failed : " + e.Message);
                throw;
			}
			catch (Exception e)
			{
                TraceHelper.Tracer.WriteInformation("ExplicitBL ChangeExpiredPassword failed : " + e.Message);
				throw new ExplicitAuthenticationException(ExplicitCoreMessages.ChangePasswordFailed, e);
			}
		}

        /// <summary>
        /// Elective change for a signed-in principal: when elective change is allowed, the old
        /// password is compared with the one held in the principal's hasPassword claim, so with no
        /// such claim GetPassword returns null and the result is OldInvalid, or
        /// FailedChangePassword when errors are hidden.
        /// </summary>
        public virtual ChangePasswordResult ChangePassword( IClaimsPrincipal principal, string oldPassword, string newPassword)
		{
		    if (principal == null)
		    {
		        throw new ArgumentNullException("principal");
		    }

		    try
			{
                // Build a user info object holding the password stored in the principal's claims.
                UserInfo userInfo = new UserInfo { UserIdentity = principal.Name, Password = GetPassword(principal) };

			    ChangePasswordResult result = VerifyElectiveChangePassword(userInfo, oldPassword, newPassword);

			    result = result ?? SecurePasswordResult(Authenticator.ChangePassword(userInfo, oldPassword,
                    newPassword));

				return result;
			}
			catch (Exception e)
			{
                TraceHelper.Tracer.WriteInformation("ExplicitBL ChangePassword failed: " + e.Message);
				// Every exception, including the ArgumentNullException for a null old or new
				// password, surfaces as an ExplicitAuthenticationException with the original as
				// its inner exception.
				throw new ExplicitAuthenticationException(ExplicitCoreMessages.ChangePasswordFailed, e);
			}
		}

        /// <summary>
        /// Same flow as ChangePassword, but the stored password comes from the supplied UserInfo,
        /// and failures are traced as errors with the full exception.
        /// </summary>
        public virtual ChangePasswordResult ChangePasswordForUser(UserInfo userInfo, string oldPassword, string newPassword)
        {
            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }

            try
            {
                ChangePasswordResult result = VerifyElectiveChangePassword(userInfo, oldPassword, newPassword);

                result = result ?? SecurePasswordResult(Authenticator.ChangePassword(userInfo, oldPassword,
                    newPassword));

                return result;
            }
            catch (Exception e)
            {
                TraceHelper.Tracer.WriteError("ExplicitBL ChangePassword failed: " + e);
                throw new ExplicitAuthenticationException(ExplicitCoreMessages.ChangePasswordFailed, e);
            }
        }

        public ChangePasswordResult ResetPassword(UserInfo userInfo, string newPassword)
        {
            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }

            // A reset needs no old password and is gated only by policy and the zero-length rule;
            // both refusals give the same FailedChangePassword.
            if (!AccountManagementPolicy.ResetPasswordAllowed)
            {
                return new ChangePasswordResult()
                {
                    ChangePasswordStatus = ChangePasswordStatus.FailedChangePassword
                };
            }

            if (!Settings.AllowZeroLengthPassword && string.IsNullOrEmpty(newPassword))
            {
                return new ChangePasswordResult()
                {
                    ChangePasswordStatus = ChangePasswordStatus.FailedChangePassword
                };
            }
            // The authenticator's result is returned unchanged, without the SecurePasswordResult
            // masking that the change methods apply.
            return Authenticator.ResetPassword(userInfo, newPassword);
        }

        /// <summary>
        /// Passed to the authenticator by Authenticate; false once an expired password was changed
        /// through this instance, or when expiry warnings are set to Never.
        /// </summary>
        private bool ObtainExpiryInfo
        {
            get { return !ExpiredPasswordChanged &&  Settings.ShowPasswordExpiryWarning != PasswordExpiryWarningValue.Never; }
        }

        protected string DefaultDomain
        {
            get
            {
                return Settings.DefaultDomain;
            }
        }

        /// <summary>
        /// With HideAccountErrors on, every non-success collapses to Failed so
        /// callers cannot tell why a change failed.
        /// </summary>
        protected ChangePasswordStatus SecureChangePasswordStatus(ChangePasswordStatus untrimmed)
		{
            // Example: OldInvalid returns FailedChangePassword with HideAccountErrors true and
            // stays OldInvalid with it false; Success is never changed.
            if (untrimmed != ChangePasswordStatus.Success && AuthenticationSettings.HideAccountErrors)
            {
				return ChangePasswordStatus.FailedChangePassword;
			}
			return untrimmed;
		}

        /// <summary>
        /// Only the masked status and the UserInfo are copied into the new result.
        /// </summary>
        protected ChangePasswordResult SecurePasswordResult(ChangePasswordResult realResult)
		{
			if (realResult == null)
			{
				throw new ArgumentNullException("realResult");
			}
			return new ChangePasswordResult
			{
				ChangePasswordStatus = SecureChangePasswordStatus(realResult.ChangePasswordStatus),
				UserInfo = realResult.UserInfo
			};
		}

        /// <summary>
        /// Unlike SecureChangePasswordStatus, this does not exempt Success: with HideAccountErrors
        /// on, every input becomes Failed, and ProcessAuthenticationResult calls it only for
        /// failures.
        /// </summary>
        protected AuthenticationStatus SecureAuthenticationStatus(AuthenticationStatus realStatus)
		{
			if (!AuthenticationSettings.HideAccountErrors)
			{
				return realStatus;
			}
			return AuthenticationStatus.Failed;
		}

        /// <summary>
        /// When errors are hidden, the authenticator's error code is replaced with 0.
        /// </summary>
        protected int SecureWindowsErrorCode(int realWindowsErrorCode)
        {
            if (!AuthenticationSettings.HideAccountErrors)
            {
                return realWindowsErrorCode;
            }
            return 0;
        }

		/// <summary>
        /// Performs the validation necessary for ChangePassword
		/// </summary>
		/// <returns>a ChangePasswordResult with ChangePasswordStatus != Success if the operation should not be attempted.</returns>
        protected ChangePasswordResult VerifyElectiveChangePassword(UserInfo userInfo, string oldPassword,
            string newPassword)
		{
            // Elective change requires exactly Always; ExpiredOnly is not enough.
            if (Settings.AllowUserPasswordChange != AllowPasswordChangeValue.Always)
			{
                TraceHelper.Tracer.WriteInformation("ChangePassword called but elective password change is not enabled.");

				return new ChangePasswordResult
				{
                    ChangePasswordStatus = ChangePasswordStatus.FailedChangePassword,
                    UserInfo = userInfo
				};
			}
            // The policy refusal above is returned unmasked, while VerifyChangePasswordRequest
            // masks its own failures.
            return VerifyChangePasswordRequest(userInfo, oldPassword, newPassword);
		}

        /// <summary>
        /// Performs the validation necessary for ChangeExpiredPassword
        /// </summary>
        /// <returns>a ChangePasswordResult with ChangePasswordStatus != Success if the operation should not be attempted.</returns>
        protected ChangePasswordResult VerifyChangeExpiredPassword(UserInfo userInfo, string oldPassword, 
            string newPassword)
        {
            // Under Always the password need not be expired, so this path then also works
            // as an ordinary change.
            if (Settings.AllowUserPasswordChange == AllowPasswordChangeValue.Never)
            {
                TraceHelper.Tracer.WriteInformation("ChangeExpiredPassword called but password change is not enabled.");
                return new ChangePasswordResult
                {
                    ChangePasswordStatus = ChangePasswordStatus.FailedChangePassword,
                    UserInfo = userInfo
                };
            }
            else if (Settings.AllowUserPasswordChange == AllowPasswordChangeValue.ExpiredOnly && 
                     !userInfo.PasswordExpired)
            {
                TraceHelper.Tracer.WriteInformation("ChangeExpiredPassword called but password is not expired.");
                return new ChangePasswordResult
                {
                    ChangePasswordStatus = ChangePasswordStatus.FailedChangePassword,
                    UserInfo = userInfo
                };
            }
            // Reached under Always, or under ExpiredOnly when userInfo.PasswordExpired is true.
            return VerifyChangePasswordRequest(userInfo, oldPassword, newPassword);
        }

        /// <summary>
        /// Performs the validation necessary for a Change Password Request
        /// </summary>
        /// <returns>a ChangePasswordResult with ChangePasswordStatus != Success if the operation should not be attempted.</returns>
        private ChangePasswordResult VerifyChangePasswordRequest(UserInfo UserInfo, string oldPassword, string newPassword)
        {
            // Checks run in order: a null old password throws, the old password must equal the
            // stored one, then an empty old and an empty new password are refused unless allowed,
            // and null means every check passed. Example: with AllowZeroLengthPassword false and
            // both stored and old passwords empty, the result is FailedPasswordComplexity, masked
            // if errors are hidden.
            if (oldPassword == null)
            {
                throw new ArgumentNullException("oldPassword");
            }

            // Case-sensitive ordinal comparison with the password held for the user; a wrong old
            // password is reported before any complexity check.
            if (!oldPassword.Equals(UserInfo.Password, StringComparison.Ordinal))
            {
                return new ChangePasswordResult
                {
                    ChangePasswordStatus = SecureChangePasswordStatus(ChangePasswordStatus.OldInvalid),
                    UserInfo = UserInfo
                };
            }

            if (!Settings.AllowZeroLengthPassword && string.Empty.Equals(oldPassword))
            {
                return new ChangePasswordResult
                {
                    ChangePasswordStatus = SecureChangePasswordStatus(ChangePasswordStatus.FailedPasswordComplexity),
                    UserInfo = UserInfo
                };
            }

            // newPassword is null-checked only after the old-password checks, so a wrong old
            // password with a null new one returns OldInvalid instead of throwing.
            if (newPassword == null)
            {
                throw new ArgumentNullException("newPassword");
            }

            if (!Settings.AllowZeroLengthPassword && string.Empty.Equals(newPassword))
            {
                return new ChangePasswordResult
                {
                    ChangePasswordStatus = SecureChangePasswordStatus(ChangePasswordStatus.FailedNewPasswordComplexity),
                    UserInfo = UserInfo
                };
            }

            return null;
        }

        protected void PerformPasswordComplexityCheck(UserInfo UserInfo)
        {
	        // A null password fails even when zero-length passwords are allowed, and an empty one
	        // fails only when they are not; Authenticate turns the exception into
	        // FailedPasswordComplexity.
	        if (UserInfo.Password == null || (UserInfo.Password.Length == 0 && !Settings.AllowZeroLengthPassword))
	        {
                throw new PasswordComplexityException();
	        }
        }

        public static string GetPassword(IClaimsPrincipal claimsPrincipal)
        {
            // Takes the first hasPassword claim, the same claim PasswordDestroyTokenAction clears
            // when a token is destroyed, and returns null when there is none.
            var claim = Claim.FindClaims(claimsPrincipal.Claims, "uri:obrotro.deliveryservices.claim.hasPassword").FirstOrDefault();

            if (claim != null)
            {
                return HasPasswordClaim.GetPassword(claim);
            }
            return null;
        }

        private AuthenticationResult ProcessAuthenticationSuccessResult(AuthenticationResult rawSuccessResult)
        {
            // Only successes reach here; the status becomes SuccessInExpiryPeriod when the warning
            // applies.
            bool showExpiryWarning = InAccountExpiryWarningPeriod(rawSuccessResult.PasswordInfo);

            AuthenticationResult result = new AuthenticationResult()
            {
                AuthenticationStatus = showExpiryWarning ? AuthenticationStatus.SuccessInExpiryPeriod : AuthenticationStatus.Success,
                UserInfo = rawSuccessResult.UserInfo,
                PasswordInfo = rawSuccessResult.PasswordInfo
            };

            // The warning is dropped when outside the warning period so callers see it only
            // alongside SuccessInExpiryPeriod.
            if (!showExpiryWarning)
            {
                result.PasswordInfo.PasswordExpiryWarning = null;
            }

            // Without RequireAccountSIDs, the groups and the user SID are removed from the
            // returned UserInfo.
            if (!Settings.RequireAccountSIDs)
            {
                result.UserInfo.Groups = null;
                result.UserInfo.UserSecurityIdentifier = null;
            }

            return result;
        }

        protected AuthenticationResult ProcessAuthenticationResult(AuthenticationResult rawResult)
        {
            if (rawResult == null)
            {
                throw new ArgumentNullException("rawResult");
            }
            // Example: a raw FailedSecretExpired under ExpiredOnly becomes
            // FailedChangeExpiredSecret, which makes Authenticate arm ChangeExpiredPassword, while
            // under Never it stays FailedSecretExpired. Any other failure becomes Failed when
            // HideAccountErrors is on, and WindowsErrorCode is masked for expired and other
            // failures alike.
            if (!rawResult.IsSuccess())
            {
                // Expired passwords are not masked: they become FailedChangeExpiredSecret when change is
                // allowed, else stay FailedSecretExpired; all other failures go through
                // masking.
                return 
                    new AuthenticationResult 
                    {
                        AuthenticationStatus = rawResult.AuthenticationStatus == AuthenticationStatus.FailedSecretExpired ?
                            ChangePasswordPolicy.ChangeExiredPasswordAllowed ? AuthenticationStatus.FailedChangeExpiredSecret : 
                                                                AuthenticationStatus.FailedSecretExpired :
                                                                SecureAuthenticationStatus(rawResult.AuthenticationStatus),
                        UserInfo = rawResult.UserInfo,
                        WindowsErrorCode = SecureWindowsErrorCode(rawResult.WindowsErrorCode)
                    };
            }
            else
            {
                return ProcessAuthenticationSuccessResult(rawResult);
            }
        }

        /// <summary>
        /// Custom compares the days left with PasswordExpiryWarningPeriod; any other value except
        /// Never uses the flag computed from Windows policy.
        /// </summary>
        protected bool InAccountExpiryWarningPeriod(UserPasswordInfo userPasswordInfo)
        {
            // If there is no userInfo, or no expiry warning, then there is no warning to show.
            if (userPasswordInfo == null || userPasswordInfo.PasswordExpiryWarning == null ||
                 Settings.ShowPasswordExpiryWarning == PasswordExpiryWarningValue.Never)
            {
                return false;
            }

            if (Settings.ShowPasswordExpiryWarning == PasswordExpiryWarningValue.Custom)
            {
                // Example: with a period of 14, the warning shows at 14 or 10 days left but not at
                // 15.
                return userPasswordInfo.PasswordExpiryWarning.DaysUntilExpiry <=
                       Settings.PasswordExpiryWarningPeriod;
            }
            else
            {
                // Must be USE_WINDOWS_POLICY since its not ShowNever or WarningPeriod
                return userPasswordInfo.PasswordExpiryWarning.ShowExpiryNoticeBasedOnWindowsPolicy;
            }
        }
    }
}
