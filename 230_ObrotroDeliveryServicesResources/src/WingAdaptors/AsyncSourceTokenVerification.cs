/*
 * Authenticates user, domain and password credentials through a named explicit authenticator, at
 * most once per instance, and turns each failure status into a specific exception. The
 * authenticator is resolved from the service locator by name each time it is accessed. Any other
 * token type is accepted without checks.
 */
using System;
using com.obrotro.authentication.tokens;
using Obrotro.DeliveryServices.Authentication.Explicit;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.ServiceLocator;


namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    public class AsyncSourceTokenVerification : AsyncSourceTokenVerificationBase
    {
        private readonly string AuthenticatorName;

        private IExplicitAuthenticator Authenticator
        {
            get { return ServiceLocation.GetInstance<IExplicitAuthenticator>(AuthenticatorName); }
        }

        /// <summary>
        /// Set as soon as Authenticate has run, before its result is inspected, so every later call
        /// on this instance returns true without authenticating again.
        /// </summary>
        private bool tokenValidated;

        public AsyncSourceTokenVerification(string authenticator)
        {
            // A null or empty name is rejected here because the name is what resolves the
            // authenticator from the service locator.
            if (string.IsNullOrEmpty(authenticator)) { throw new ArgumentOutOfRangeException("authenticator"); }
            AuthenticatorName = authenticator;
        }

        public override bool ValidateToken(AccessToken token)
        {
            if (!tokenValidated)
            {
                var userDomainPassword = token as UserDomainPasswordCredentials;

                if (userDomainPassword != null)
                {
                    var user = UserInfo.Parse(userDomainPassword.UserIdentity, userDomainPassword.Domain, null,
                        userDomainPassword.Password, false);

                    // Resolves the authenticator afresh through the locator for this call.
                    var result = Authenticator.Authenticate(user, false);

                    tokenValidated = true;

                    if (!result.IsSuccess())
                    {
                        // Account-state statuses map to BadAccountException, password statuses to
                        // BadPasswordException, and any other failure to InvalidTokenException, so
                        // a failed authentication never returns false.
                        switch (result.AuthenticationStatus)
                        {
                            case AuthenticationStatus.EndUser_Disabled:
                            case AuthenticationStatus.EndUser_AccountBlocked:
                            case AuthenticationStatus.EndUser_Expired:
                            case AuthenticationStatus.EndUser_LogonCannotBeRestrictedToDomain:
                            case AuthenticationStatus.EndUser_LogonDeniedLackOfRequiredTime:
                            case AuthenticationStatus.EndUser_NoConnectionAvailable:
                            case AuthenticationStatus.EndUser_NoLogonServersAvailable:
                            case AuthenticationStatus.EndUser_ProfileLoadTimeout:
                            case AuthenticationStatus.EndUser_Rejected:
                                throw new BadAccountException();

                            case AuthenticationStatus.EndUser_BadPassword:
                            case AuthenticationStatus.EndUser_BadUserOrPassword:
                            case AuthenticationStatus.EndUser_PasswordExpired:
                                throw new BadPasswordException();

                            default:
                                throw new InvalidTokenException();
                        }
                    }

                    // Reached only on success, so this returns true.
                    return result.IsSuccess();
                }

                // Tokens that are not user, domain and password credentials are accepted
                // unchecked.
                return true;
            }
            else
            {
                return true;
            }
        }
    }
}
