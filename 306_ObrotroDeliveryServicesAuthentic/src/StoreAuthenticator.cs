namespace Obrotro.DeliveryServices.Authentication.CloudStoreAuthenticator
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Security;
    using System.Threading.Tasks;

    using Obrotro.CloudServices.Identity.Api;
    using Obrotro.DeliveryServices.Authentication.CloudStoreAuthenticator.Diagnostics;
    using Obrotro.DeliveryServices.Authentication.CloudStoreAuthenticator.IdentityService;
    using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Obrotro.Security;
    using Obrotro.CloudServices.Ticketing.Api;
    using Obrotro.DeliveryServices.Security.Authentication.Exceptions;

    /// <summary>
    /// StoreAuthenticator talks to the cloud identity service and implements the IExplicitAuthenticator interface
    /// </summary>
    public class StoreAuthenticator : IExplicitAuthenticator
    {
        private readonly IIdentityService IdentityService;
        private readonly ICloudCustomer CloudCustomer;

        /// <summary>
        /// Initializes a new instance of the <see cref="StoreAuthenticator" /> class.
        /// </summary>
        /// <param name="identityService">The identity service.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when the specified identityService is a null reference.</exception>
        public StoreAuthenticator(IIdentityService identityService)
        {
            // IdentityService is required because every logon and ticket call goes through it.
            if (identityService == null)
                throw new ArgumentNullException("identityService");

            IdentityService = identityService;
        }
        
        /// <summary>
        /// CloudCustomer may be null. A null value selects the customer-less ticket call in
        /// StorePasswordAsync.
        /// </summary>
        public StoreAuthenticator(IIdentityService identityService, ICloudCustomer cloudCustomer):this(identityService) 
        {
            CloudCustomer = cloudCustomer;
        }

        /// <summary>
        /// Determines whether this account management is supported.
        /// </summary>
        public bool SupportsAccountManagement
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Authenticates and validates the specified userinfo. During the authentication process, depending on the settings, 
        /// the password would get expired or user may be required to change the password, asks for security questions.. all this will
        /// be part of the authentication process and appropriate statuses will get updated accordingly into the AuthenticationResult.
        /// </summary>
        /// <param name="userInfo">specified userinfo to be authenticate with.</param>
        /// <param name="obtainExpiryInformation">Specifies whether the infomraiton related to when the password gets expired need to be obtained.</param>
        /// <returns>
        /// An AuthenticationResult describing the result of the authentication.
        /// </returns>
        public AuthenticationResult Authenticate(UserInfo userInfo, bool obtainExpiryInformation)
        {
            // obtainExpiryInformation is not passed on, so expiry details are never fetched here.
            // RunSync blocks the caller until the async logon finishes.
            return AsyncHelper.RunSync(() => AuthenticateAsync(userInfo));
        }

        /// <summary>
        /// Unlocks the account for the specified user.
        /// </summary>
        /// <param name="userInfo">The user information whose account needs to be unlocked.</param>
        /// <returns>The result of the account unlocking operation.</returns>
        public UnlockAccountResult UnlockAccount(UserInfo userInfo)
        {
            return new UnlockAccountResult() { UnlockAccountStatus = UnlockAccountStatus.FailedNotSupported };
        }

        /// <summary>
        /// Changes the password for the given user, The change password will work ONLY if both the old password and the new password are correct. Minimum password complexity is not guaranteed.
        /// </summary>
        /// <param name="userInfo">User information supporting displayname, full username, server name.</param>
        /// <param name="oldPassword">The old password.</param>
        /// <param name="newPassword">The new password.</param>
        /// <returns>
        /// ChangePasswordResult which encapsualtes various other info like success or failure with reasoning.
        /// </returns>
        public ChangePasswordResult ChangePassword(UserInfo userInfo, [SuppressMessage("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods", Justification = "Base interface will be changed to SecureString")] string oldPassword, [SuppressMessage("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods", Justification = "Base interface will be changed to SecureString")] string newPassword)
        {
            return new ChangePasswordResult() { ChangePasswordStatus = ChangePasswordStatus.FailedChangePassword, UserInfo = userInfo };
        }

        /// <summary>
        /// Reset your Password
        /// </summary>
        /// <param name="userInfo">Userinfo</param>
        /// <param name="newPassword">New Password</param>
        /// <returns>Password Change Result</returns>
        public ChangePasswordResult ResetPassword(UserInfo userInfo, [SuppressMessage("Microsoft.Usage", "CA2241:ProvideCorrectArgumentsToFormattingMethods", Justification = "Base interface will be changed to SecureString")] string newPassword)
        {
               return new ChangePasswordResult() { ChangePasswordStatus = ChangePasswordStatus.FailedChangePassword, UserInfo = userInfo };
        }

        /// <summary>
        /// Authenticates the asynchronous.
        /// </summary>
        /// <param name="userInfo">The user information.</param>
        /// <returns></returns>
        async Task<AuthenticationResult> AuthenticateAsync(UserInfo userInfo)
        {
            // This check runs before the try, so a null userInfo throws instead of becoming a
            // status. Both catch blocks dereference userInfo, which would fail if it were null.
            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }

            try
            {
                StoreAuthenticatorTracer.Tracer.WriteVerbose("[StoreAuthenticator] Attempt to logon user: {0} {1} IsDomainUserName: {2}", userInfo.Username, userInfo.Domain, userInfo.IsDomainUserName);

                ApiLogonUserResult apiLogonUserResult;
                // The password is stored as a ticket before either logon path runs. A failure here
                // ends up in the catch blocks below as UnknownError, not as a thrown exception.
                var ticket = await StorePasswordAsync(userInfo.Password);
                if (userInfo.IsDomainUserName)
                {
                    apiLogonUserResult = await AuthenticateDownLevelLogonNameAsync(userInfo, ticket).ConfigureAwait(false);
                }
                else
                {
                    apiLogonUserResult = await AuthenticateUpnAsync(userInfo,ticket).ConfigureAwait(false);                    
                }
                AuthenticationResult authenticationResult;
                // Only an unsuccessful result consults ErrorDetails. On success the error reason
                // is ignored.
                if (apiLogonUserResult.IsSuccessful == false)
                {
                     authenticationResult = new AuthenticationResult
                    {
                        AuthenticationStatus = TranslateToAuthenticationStatus(apiLogonUserResult.ErrorDetails),
                        UserInfo = userInfo
                    };
                }
                else
                {
                     // A fresh UserInfo is built from the service result. The security id and
                     // groups come from the service, and a null group list becomes an empty list
                     // so callers can enumerate it without a null check. Domain and Username are
                     // not copied over.
                     authenticationResult = new AuthenticationResult()
                    {
                        AuthenticationStatus = AuthenticationStatus.Success,
                        UserInfo = new UserInfo
                        {
                            UserIdentity = userInfo.UserIdentity,
                            UserSecurityIdentifier = apiLogonUserResult.SecurityId,
                            Groups = apiLogonUserResult.UserGroupList == null ? new System.Collections.Generic.List<string>() : new System.Collections.Generic.List<string>(apiLogonUserResult.UserGroupList),
                            Password = userInfo.Password,
                            PasswordExpired = false
                        }
                    };
                }

                LogAuthenticationResult(userInfo.UserIdentity, authenticationResult);

                return authenticationResult;
            }
            catch (AggregateException ae)
            {
                // AggregateExceptions usually wrap Task exceptions, these generally don't mean much to the customer
                // so let's see if we can extract the Actual cause for the task to fail
                Exception exception = ae.Flatten().InnerException;
                AuthenticationResult authenticationResult = new AuthenticationResult
                {
                    AuthenticationStatus = AuthenticationStatus.InternalError,
                    UserInfo = userInfo
                };

                LogAuthenticationResult(userInfo.UserIdentity, authenticationResult, exception);
                return authenticationResult;
            }
            catch (Exception exception)
            {
                AuthenticationResult authenticationResult = new AuthenticationResult
                {
                    AuthenticationStatus = AuthenticationStatus.InternalError,
                    UserInfo = userInfo
                };

                LogAuthenticationResult(userInfo.UserIdentity, authenticationResult, exception);
                return authenticationResult;
            }
        }

        /// <summary>
        /// Logs the authentication result.
        /// </summary>
        /// <param name="userIdentity">The user identity.</param>
        /// <param name="result">The result to log.</param>
        /// <param name="exception">An optional exception containing more information about the authentication result.</param>
        protected void LogAuthenticationResult(string userIdentity, AuthenticationResult result, Exception exception = null)
        {
            // A null result is ignored silently, so nothing is logged.
            if (result == null)
            {
                return;
            }

            if (result.IsSuccess())
            {
                StoreAuthenticatorLogger.LogSuccessfulAuthentication(userIdentity);
            }
            else
            {
                StoreAuthenticatorLogger.LogAuthenticationFailed(userIdentity, result.AuthenticationStatus, exception);
            }
        }

        /// <summary>
        /// Authenticates the down level logon name asynchronous.
        /// </summary>
        /// <param name="userInfo">The user information.</param>
        /// <param name="ticket">The ticket information</param>
        /// <returns></returns>
        async Task<ApiLogonUserResult> AuthenticateDownLevelLogonNameAsync(UserInfo userInfo, string ticket)
        {
            DomainContext domainContext = IdentityService.Domains.FindByDomainName(userInfo.Domain);
            if (domainContext == null)
            {
                StoreAuthenticatorTracer.Tracer.WriteVerbose("[StoreAuthenticator] Attempt to logon user: {0}, failed because unable to find a domain context for domain: {1}.", userInfo.UserIdentity, userInfo.Domain);
                return new ApiLogonUserResult
                {
                    IsSuccessful = false,
                    ErrorDetails = LogonUserErrorReason.Unknown
                };
            }

            StoreAuthenticatorTracer.Tracer.WriteVerbose("[StoreAuthenticator] Attempt to logon user: {0}, in domain context [Forest] {1} [Domain] {2}", userInfo.UserIdentity, domainContext.ForestName, domainContext.DomainName);
            try
            {
                // Only the short Username is sent, scoped to the resolved forest and domain.
                ApiLogonUserResult apiLogonUserResult = await IdentityService.Client.ForestDomainLogonUser(IdentityProvider.AD, domainContext.ForestName, domainContext.DomainName, userInfo.Username, ticket).ConfigureAwait(false);

                return apiLogonUserResult;
            }
            catch (Exception exception)
            {
                StoreAuthenticatorTracer.Tracer.WriteError("[StoreAuthenticator] Attempt failed to logon user: {0}. The error was: {1}", userInfo.UserIdentity, exception);

                return new ApiLogonUserResult
                {
                    IsSuccessful = false,
                    ErrorDetails = LogonUserErrorReason.Unknown
                };
            }
        }

        /// <summary>
        /// Authenticates the User Principle Name asynchronous.
        /// </summary>
        /// <param name="userInfo">The user information.</param>
        /// <param name="ticket">Ticket information</param>
        /// <returns></returns>
        async Task<ApiLogonUserResult> AuthenticateUpnAsync(UserInfo userInfo, string ticket)
        {
            string upnSuffix;
            try
            {
                string upnPrefix;
                // A malformed UPN throws InvalidCredentialsFormatException. That exception maps
                // through InvalidUpn to InvalidCredentials, which keeps it apart from lookup
                // failures.
                UserInfo.ValidateUpnAccount(userInfo.UserIdentity, out upnPrefix,out upnSuffix);
            }
            catch (InvalidCredentialsFormatException exception)
            {
                StoreAuthenticatorTracer.Tracer.WriteVerbose("[StoreAuthenticator] Attempt to logon user by UPN: {0}, as the UPN was invalid. The error was: {1}", userInfo.UserIdentity, exception);

                return new ApiLogonUserResult
                {
                    IsSuccessful = false,
                    ErrorDetails = LogonUserErrorReason.InvalidUsername
                };
            }

            DomainContext domainContext = IdentityService.Domains.FindByUpnSuffix(upnSuffix);
            if (domainContext == null)
            {
                StoreAuthenticatorTracer.Tracer.WriteVerbose("[StoreAuthenticator] Attempt to logon user: {0}, failed because unable to find a domain context for UPN suffix: {1}.", userInfo.UserIdentity, upnSuffix);
                return new ApiLogonUserResult
                {
                    IsSuccessful = false,
                    ErrorDetails = LogonUserErrorReason.Unknown
                };
            }

            StoreAuthenticatorTracer.Tracer.WriteVerbose("[StoreAuthenticator] Attempt to logon user: {0}, in domain context [Forest] {1}", userInfo.UserIdentity, domainContext.ForestName);
            try
            {
                // Unlike the down-level path, the full UserIdentity is sent and only the forest is
                // specified, not a domain.
                ApiLogonUserResult apiLogonUserResult = await IdentityService.Client.ForestLogonUser(IdentityProvider.AD, domainContext.ForestName, userInfo.UserIdentity, ticket).ConfigureAwait(false);

                return apiLogonUserResult;
            }
            catch (Exception exception)
            {
                StoreAuthenticatorTracer.Tracer.WriteError("[cloudAuthenticator] Attempt failed to logon user: {0}. The error was: {1}", userInfo.UserIdentity, exception);

                return new ApiLogonUserResult
                {
                    IsSuccessful = false,
                    ErrorDetails = LogonUserErrorReason.Unknown
                };
            }
        }

        /// <summary>
        /// Translates to logon user result to an authentication status.
        /// </summary>
        /// <param name="errorReason">The error reason.</param>
        /// <returns></returns>
        static AuthenticationStatus TranslateToAuthenticationStatus(LogonUserErrorReason errorReason)
        {
            switch (errorReason)
            {
                // A locked-out account reports UnknownError, not a distinct status. Callers cannot
                // tell lockout apart from other failures.
                case LogonUserErrorReason.AccountLocked:
                    return AuthenticationStatus.InternalError;
                case LogonUserErrorReason.AccountDisabled:
                case LogonUserErrorReason.AccountRestricted:
                    return AuthenticationStatus.FailedAccountDisabled;
                // An expired password maps to InsufficientAccessRights, and PasswordExpired on the
                // returned user stays unset. Keep this pairing in mind before changing the
                // mapping.
                case LogonUserErrorReason.PasswordExpired:
                    return AuthenticationStatus.Failed;
                case LogonUserErrorReason.PasswordChangeRequired:
                    return AuthenticationStatus.FailedChangeExpiredSecret;
                case LogonUserErrorReason.InvalidUsername:
                    return AuthenticationStatus.Failed;
                case LogonUserErrorReason.LogonFailure:
                    return AuthenticationStatus.FailedWrongWorkstation;
                case LogonUserErrorReason.AccountExpired:
                    return AuthenticationStatus.FailedAccountExpired;
                case LogonUserErrorReason.Unknown:
                    return AuthenticationStatus.InternalError;

                // Any reason not listed, including values added to the enum later, falls back to
                // UnknownError.
                default:
                    return AuthenticationStatus.InternalError;
            }
        }

        /// <summary>
        /// Stores the password in ticket.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public async Task<string> StorePasswordAsync(string password)
        {
            // Generate a random key
            string key = CredentialSecurity.GenerateKey();

            // Hash key to get the ticket id
            var ticketId = CredentialSecurity.HashKey(key);

            // Encrypt password with key
            string encryptedPassword = CredentialSecurity.Encrypt(key, password);

            // With no cloud customer the ticket is added without a customer id; otherwise it is
            // scoped to that customer. Both branches send the same sharable ticket with one
            // "Password" item holding the encrypted password.
            var apiResult = CloudCustomer == null
                                ? await this.IdentityService.TicketingClient.AddTicketAsync(new AddTicketModel()
                                {
                                    Id = ticketId,
                                    Type = TicketType.LongLived,
                                    DataItems = new[]{
                                    new TicketDataItemModel()
                                    {
                                        Name = "Password",
                                        Value = encryptedPassword
                                    }
                                }
                                }).ConfigureAwait(false)
                            : await this.IdentityService.TicketingClient.AddTicketAsync(CloudCustomer.ObrotroCloudCustomerId, new AddTicketModel()
                            {
                                Id = ticketId,
                                Type = TicketType.LongLived,
                                DataItems = new[]{
                                    new TicketDataItemModel()
                                    {
                                        Name = "Password",
                                        Value = encryptedPassword
                                    }
                                }
                            }).ConfigureAwait(false);

            // Only the random key is returned and it travels to the identity service as the ticket
            // argument. The password itself never goes out in plain form, and the service needs
            // this key to read the ticket back.
            return key;
        }
    }
}
