/*
 * Authenticates username and password logons against Active Directory through a remote identity
 * service, and also changes passwords. Each password first goes through StorePassword, which
 * encrypts it under a key from CredentialSecurity, stores it as a long-lived ticket named by the
 * key's hash, and returns the key. That key is then passed to the identity calls in place of the
 * password. Authenticate chooses between domain-name logon and UPN logon, translates failure
 * reasons into AuthenticationStatus values, and can look up the days left until the password
 * expires. Async client calls are made blocking through AsyncHelper.RunSync, and most remote
 * failures are logged and returned as failure results rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.CloudServices.Identity.Api;
using Obrotro.CloudServices.Ticketing.Api;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService;
using Obrotro.DeliveryServices.Authentication.Explicit;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Authentication.FormsProtocol;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.Security;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.ExplicitAuthenticator
{
    using CredentialSecurity = Obrotro.Security.CredentialSecurity;

    /// <summary>
    /// Holds no state apart from the injected identity service. Every remote operation goes through
    /// its Domains lookup, its Client or its TicketingClient.
    /// </summary>
    public class CloudAuthenticator : IExplicitAuthenticator
    {
        /// <summary>
        /// Supplies the domain lookup, the identity API client and the ticketing client. It is set
        /// once in the constructor and is never null afterwards.
        /// </summary>
        private readonly IIdentityService IdentityService;

        public CloudAuthenticator(IIdentityService identityService)
        {
            if (identityService == null)
            {
                throw new ArgumentNullException("identityService");
            }

            IdentityService = identityService;
        }

        /// <summary>
        /// Indicating whether account account/password management operations are supported or not.
        /// </summary>
        public bool SupportsAccountManagement 
        { 
            get 
            {
                // Hard-coded to false. UnlockAccount and ResetPassword below return failure
                // results without contacting the service.
                return false; 
            }
        }

        /// <summary>
        /// Authenticates a user
        /// </summary>
        /// <param name="userInfo">User information.</param>
        /// <param name="obtainExpiryInformation">Indicates whether the password expiry information should be conditionally retrieved</param>
        /// <returns>The authentication result.</returns>
        public AuthenticationResult Authenticate(UserInfo userInfo, bool obtainExpiryInformation)
        {
            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }

            // The password is exchanged for a ticket key before any logon attempt. If ticketing
            // fails, the caller gets a plain Failed status and the identity service is never asked
            // to log the user on.
            var ticket = StorePassword(userInfo.Password);
            if (ticket == null)
            {
                return new AuthenticationResult
                {
                    AuthenticationStatus = AuthenticationStatus.Failed
                };
            }

            CloudFormsTracer.Tracer.WriteVerbose("[cloudAuthenticator] Attempt to logon user: {0} {1} IsDomainUserName: {2}", userInfo.Username, userInfo.Domain, userInfo.IsDomainUserName);
            var authResult = userInfo.IsDomainUserName ? AuthenticateDownLevelLogonName(userInfo, ticket) : AuthenticateUpn(userInfo, ticket);
            if (!authResult.IsSuccessful)
            {
                var result = new AuthenticationResult { AuthenticationStatus = TranslateToAuthenticationStatus(authResult.ErrorDetails) };
                // Only an expired password or a must-change password gets a UserInfo back. That
                // UserInfo has PasswordExpired set and keeps the original password, so the caller
                // can move on to a password change. Other failures return the status alone.
                if (result.AuthenticationStatus == AuthenticationStatus.FailedSecretExpired)
                {
                    result.UserInfo = new UserInfo
                    {
                        UserIdentity = userInfo.UserIdentity,
                        UserSecurityIdentifier = authResult.SecurityId,
                        Groups = (authResult.UserGroupList == null) ? new List<string>() : new List<string>(authResult.UserGroupList),
                        Password = userInfo.Password,
                        PasswordExpired = true
                    };
                }

                return result;
            }

            // A value of -1 means no expiry warning. This happens when obtainExpiryInformation is
            // false, when no domain matches the SID, when the password never expires, when the
            // service reports Int32.MaxValue days, or when the lookup throws.
            int daysBeforePasswordExpiry = obtainExpiryInformation ? GetDaysBeforePasswordExpiry(userInfo, authResult) : -1;

            // Groups are copied into a new list, which is empty when the service returned none.
            // With 5 days left, PasswordInfo carries PasswordExpiryWarning(5, false); with -1 it
            // carries only CanChangePassword.
            return new AuthenticationResult()
            {
                AuthenticationStatus = AuthenticationStatus.Success,
                UserInfo = new UserInfo
                {
                    UserIdentity = userInfo.UserIdentity,
                    UserSecurityIdentifier = authResult.SecurityId,
                    Groups = (authResult.UserGroupList == null) ? new List<string>() : new List<string>(authResult.UserGroupList),
                    Password = userInfo.Password,
                    PasswordExpired = false
                },
                PasswordInfo = daysBeforePasswordExpiry < 0
                   ? new UserPasswordInfo()
                   {
                       CanChangePassword = true
                   }
                   : new UserPasswordInfo
                   {
                       CanChangePassword = true,
                       PasswordExpiryWarning = obtainExpiryInformation ? new PasswordExpiryWarning(daysBeforePasswordExpiry,false) : null
                   }
            };
        }

        /// <summary>
        /// Unlocks the user account 
        /// </summary>
        /// <param name="userInfo">User information.</param>
        /// <returns>The account unlock status.</returns>
        public UnlockAccountResult UnlockAccount(UserInfo userInfo)
        {
            // Unlocking is not performed here, and the input is ignored.
            return new UnlockAccountResult { UnlockAccountStatus = UnlockAccountStatus.FailedNotSupported };
        }

        /// <summary>
        /// Changes the password for the user
        /// </summary>
        /// <param name="userInfo">User information.</param>
        /// <param name="oldPassword">User's old password.</param>
        /// <param name="newPassword">User's new password.</param>
        /// <returns>The change password status.</returns>
        public ChangePasswordResult ChangePassword(UserInfo userInfo, string oldPassword, string newPassword)
        {
            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }

            // Both passwords are ticketed before any domain lookup, and each call stores its own
            // long-lived ticket. If either ticket is missing, the change stops with
            // FailedChangePassword.
            var oldTicket = StorePassword(oldPassword);
            var newTicket = StorePassword(newPassword);
            if (oldTicket == null || newTicket == null)
            {
                CloudFormsTracer.Tracer.WriteError("[cloudAuthenticator] Failed to obtain ticket for old or new password");
                return new ChangePasswordResult
                {
                    ChangePasswordStatus = ChangePasswordStatus.FailedChangePassword
                };
            }

            DomainContext domainContextEntry = null;
            if (userInfo.IsDomainUserName)
            {
                domainContextEntry = IdentityService.Domains.FindByDomainName(userInfo.Domain);
            }
            else if(userInfo.IsUserPrincipalName)
            {
                domainContextEntry = IdentityService.Domains.FindByUpnSuffix(userInfo.UpnSuffix);
            }

            if (domainContextEntry == null)
            {
                CloudFormsTracer.Tracer.WriteError("[cloudAuthenticator] Failed to obtain domain context for user: {0} [{1}]", userInfo.UserIdentity, userInfo.UserSecurityIdentifier);
                return new ChangePasswordResult { ChangePasswordStatus = ChangePasswordStatus.FailedChangePassword };
            }

            var domain = domainContextEntry.DomainName;
            // For UPN users this costs an extra GetForestUser call to learn the account name. A
            // null result means that lookup failed.
            var user = GetDownLevelLogonName(userInfo, domainContextEntry);
            if (user == null)
            {
                return new ChangePasswordResult { ChangePasswordStatus = ChangePasswordStatus.FailedChangePassword };
            }

            try
            {
                // The reset call is addressed by forest, domain and account name, and takes the
                // old and new ticket keys rather than the plain passwords.
                var result = AsyncHelper.RunSync(() => IdentityService.Client.ForestDomainComputerResetPassword(IdentityProvider.AD, domainContextEntry.ForestName, domain, user, oldTicket, newTicket, null, null, null, null));
                if (result.IsSuccessful)
                {
                    // On success the returned UserInfo carries the new password. The caller's
                    // identity, SID and groups are passed through unchanged.
                    return new ChangePasswordResult()
                    {
                        ChangePasswordStatus = ChangePasswordStatus.Success,
                        UserInfo = new UserInfo()
                        {
                            Password = newPassword,
                            UserIdentity = userInfo.UserIdentity,
                            UserSecurityIdentifier = userInfo.UserSecurityIdentifier,
                            Groups = userInfo.Groups,
                            PasswordExpired = false
                        }
                    };
                }

                // Only the exact error text NewPasswordInvalid maps to a complexity failure, and
                // any other text is a generic failure. A null ErrorDetails throws inside the try
                // block and ends up as InternalError.
                if (result.ErrorDetails.Equals("NewPasswordInvalid"))
                {
                    return new ChangePasswordResult { ChangePasswordStatus = ChangePasswordStatus.NewInvalidPasswordComplexity };
                }

                return new ChangePasswordResult { ChangePasswordStatus = ChangePasswordStatus.FailedChangePassword };
            }
            catch (Exception ex)
            {
                CloudFormsTracer.Tracer.WriteError("[cloudAuthenticator] Failed to change password for: {0}. The error was: {1}", userInfo.UserIdentity, ex);
            }
            // Reached only when the try block threw. The exception is logged above and reported as
            // InternalError rather than FailedChangePassword.
            return new ChangePasswordResult { ChangePasswordStatus = ChangePasswordStatus.InternalError };
        }

        /// <summary>
        /// Resets the password for the user
        /// </summary>
        /// <param name="userInfo">User information.</param>
        /// <param name="newPassword">User's new password.</param>
        /// <returns>The change password status.</returns>
        public ChangePasswordResult ResetPassword(UserInfo userInfo, string newPassword)
        {
            // No reset is attempted. The caller's UserInfo is echoed back with a failure status.
            return new ChangePasswordResult { ChangePasswordStatus = ChangePasswordStatus.FailedChangePassword, UserInfo = userInfo };
        }

        /// <summary>
        /// Authenticates a user with downlevel logon name 
        /// </summary>
        /// <param name="userInfo">User information.</param>
        /// <param name="ticket">password ticket</param>
        /// <returns>The logon user result.</returns>
        private ApiLogonUserResult AuthenticateDownLevelLogonName(UserInfo userInfo, string ticket)
        {
            // An unknown domain gives the Unknown reason, which TranslateToAuthenticationStatus
            // turns into a plain Failed.
            var domainContextEntry = IdentityService.Domains.FindByDomainName(userInfo.Domain);
            if (domainContextEntry == null)
            {
                return new ApiLogonUserResult { IsSuccessful = false, ErrorDetails = LogonUserErrorReason.Unknown};
            }

           
            CloudFormsTracer.Tracer.WriteVerbose("[cloudAuthenticator] Attempt to logon user: {0}, in domain context [Forest] {1} [Domain] {2}", userInfo.UserIdentity, domainContextEntry.ForestName, domainContextEntry.DomainName);
            
            try
            {
                // Logs on with the short Username inside the resolved forest and domain, sending
                // the ticket key as the secret.
                ApiLogonUserResult result = AsyncHelper.RunSync(() => IdentityService.Client.ForestDomainLogonUser(IdentityProvider.AD, domainContextEntry.ForestName, domainContextEntry.DomainName, userInfo.Username, ticket));
                return result;        
            }
            catch (Exception ex)
            {
                CloudFormsTracer.Tracer.WriteError("[cloudAuthenticator] Attempt failed to logon user: {0}. The error was: {1}", userInfo.UserIdentity, ex);
            }
            // Reached only after an exception, which is logged and reported as the Unknown reason.
            return new ApiLogonUserResult { IsSuccessful = false, ErrorDetails = LogonUserErrorReason.Unknown };
        }

        /// <summary>
        /// Authenticates a user with user principal name
        /// </summary>
        /// <param name="userInfo">User information.</param>
        /// <returns>The logon user result.</returns>
        private ApiLogonUserResult AuthenticateUpn(UserInfo userInfo, string ticket)
        {
            string sam;
            string upnSuffix = null;
            try
            {
                // Splits the UPN into an account part and a suffix. A malformed identity throws,
                // is reported as InvalidUsername, and later becomes FailedInvalidCredentialFormat.
                UserInfo.ValidateUpnAccount(userInfo.UserIdentity, out sam, out upnSuffix);
            }
            catch (Security.Authentication.Exceptions.InvalidCredentialsFormatException)
            {
                return new ApiLogonUserResult { IsSuccessful = false, ErrorDetails = LogonUserErrorReason.InvalidUsername };
            }

            // Only the suffix chooses the forest. An unregistered suffix yields Unknown, which
            // translates to Failed.
            var domainContextEntry = IdentityService.Domains.FindByUpnSuffix(upnSuffix);
            if (domainContextEntry == null)
            {
                return new ApiLogonUserResult { IsSuccessful = false, ErrorDetails = LogonUserErrorReason.Unknown };
            }

            CloudFormsTracer.Tracer.WriteVerbose("[cloudAuthenticator] Attempt to logon user: {0}, in domain context [Forest] {1} [Domain] {2}", userInfo.UserIdentity, domainContextEntry.ForestName, domainContextEntry.DomainName);
            try
            {
                // The forest-level logon sends the full UPN, not the split account part.
                ApiLogonUserResult result = AsyncHelper.RunSync(() => IdentityService.Client.ForestLogonUser(IdentityProvider.AD, domainContextEntry.ForestName, userInfo.UserIdentity, ticket));
                return result;
            }
            catch (Exception ex)
            {
                CloudFormsTracer.Tracer.WriteError("[cloudAuthenticator] Attempt failed to logon user: {0}. The error was: {1}", userInfo.UserIdentity, ex);
            }
            return new ApiLogonUserResult { IsSuccessful = false, ErrorDetails = LogonUserErrorReason.Unknown };
        }

        /// <summary>
        /// Obtains the downlevel logon name from userInfo
        /// </summary>
        /// <param name="userInfo">User information.</param>
        /// <param name="domainContext">Domain context entry.</param>
        /// <returns>The domain name corresponding to the userInfo.</returns>
        private string GetDownLevelLogonName(UserInfo userInfo, DomainContext domainContext)
        {
            if (userInfo.IsDomainUserName)
            {
                return userInfo.Username;
            }
            
            try
            {
                // Looks up the UPN in the forest and returns the account name the service reports.
                // The two string arguments are passed empty.
                var result = AsyncHelper.RunSync(() => IdentityService.Client.GetForestUser(domainContext.ForestName, string.Empty, string.Empty, IdentityProvider.AD, userInfo.UserIdentity, null, default(System.Threading.CancellationToken?)));
                return result.AccountName;
            }
            catch (Exception ex)
            {
                CloudFormsTracer.Tracer.WriteError("[cloudAuthenticator] Failed to convert UPN: {0} to sam account. The error was: {1}", userInfo.UserIdentity, ex);
            }
            // Null signals failure to ChangePassword, which then returns FailedChangePassword.
            return null;
        }

        /// <summary>
        /// Obtains the user password expiry information.
        /// </summary>
        /// <param name="userInfo">User information.</param>
        /// <param name="authResult">The authentication result.</param>
        /// <returns>Days before expiry of the password, returns -1 if password never expires or if the policy file unknown value is returned.</returns>
        private int GetDaysBeforePasswordExpiry(UserInfo userInfo, ApiLogonUserResult authResult)
        {
            // The domain is found from the SID that the logon returned, not from the name the user
            // typed.
            var domainContextEntry = IdentityService.Domains.FindBySecurityId(authResult.SecurityId);
            if (domainContextEntry == null)
            {
                return -1;
            }

            CloudFormsTracer.Tracer.WriteVerbose("[cloudAuthenticator] Obtain user password expiry information for: {0} from: {1}", userInfo.UserIdentity, domainContextEntry.ForestName);
            try
            {
                var result = AsyncHelper.RunSync(() => IdentityService.Client.GetForestUser(domainContextEntry.ForestName, string.Empty, string.Empty, IdentityProvider.AD, authResult.SecurityId, null, default(System.Threading.CancellationToken?)));
                // For example, DaysUntilPasswordExpiry of 12 with PasswordNeverExpires false
                // returns 12. A null result, a never-expiring password or Int32.MaxValue all
                // return -1.
                return result == null || result.PasswordNeverExpires == true || result.DaysUntilPasswordExpiry == Int32.MaxValue ? -1 : result.DaysUntilPasswordExpiry;
            }
            catch (Exception ex)
            {
                CloudFormsTracer.Tracer.WriteError("[cloudAuthenticator] Failed to obtain user password expiry information, the error was: {0}", ex);
            }
            // Reached only after a logged exception, so a lookup error only suppresses the warning
            // and does not fail the logon.
            return -1;
        }

        /// <summary>
        /// Convert the logon error detail from ApiLogonUserResult object to AuthenticationStatus
        /// </summary>
        /// <param name="errorReason">The error reason.</param>
        /// <returns>The authentication status associated with the error detail.</returns>
        private static AuthenticationStatus TranslateToAuthenticationStatus(LogonUserErrorReason errorReason)
        {
            // Several reasons collapse to Failed: LogonFailure, Unknown and any value not listed.
            // AccountRestricted is reported as FailedOutsideLoginHours, and PasswordChangeRequired
            // and PasswordExpired both become FailedSecretExpired.
            switch (errorReason)
            {
                // Authentication Failed
                case LogonUserErrorReason.LogonFailure: return AuthenticationStatus.Failed;
                
                // New Password Required
                case LogonUserErrorReason.PasswordChangeRequired:
                case LogonUserErrorReason.PasswordExpired: return AuthenticationStatus.FailedSecretExpired;

                // Account Locked
                case LogonUserErrorReason.AccountLocked: return AuthenticationStatus.FailedAccountLockedOut;

                // Account Disabled
                case LogonUserErrorReason.AccountDisabled: return AuthenticationStatus.FailedAccountDisabled;

                // Invalid user name format
                case LogonUserErrorReason.InvalidUsername: return AuthenticationStatus.FailedInvalidCredentialFormat;

                // Account Cannot Logon
                case LogonUserErrorReason.AccountRestricted: return AuthenticationStatus.FailedOutsideLoginHours;
               

                // Access Denied
                case LogonUserErrorReason.Unknown: return AuthenticationStatus.Failed;

                // Generic errors
                default: return AuthenticationStatus.Failed;
            }
        }

        /// <summary>
        /// Stores password via thin ticketing api
        /// </summary>
        /// <param name="password">password to store</param>
        /// <returns>The ticket created by the API under which the password is stored</returns>
        public string StorePassword(string password)
        {
            try
            {
                // Each call gets its own key from GenerateKey. The password is encrypted under
                // that key, and the hash of the key becomes the ticket Id.
                var key = CredentialSecurity.GenerateKey();
                var keyH64 = CredentialSecurity.HashKey(key);
                var encryptedPassword = CredentialSecurity.Encrypt(key, password);

                // Wrap the password within a ticket and store
                var addTicketResult = AsyncHelper.RunSync(() =>
                {
                    var client = IdentityService.TicketingClient;
                    var ticket = new AddTicketModel
                    {
                        Id = keyH64,
                        Type = TicketType.LongLived,
                        DataItems = new[] { new TicketDataItemModel { Name = "Password", Value = encryptedPassword } }
                    };

                    // RunSync blocks until the ticket is added. A failure surfaces as an
                    // exception, which the handlers below catch.
                    return client.AddTicketAsync(ticket);
                });

                // The plain key, not the hashed ticket Id, is what callers pass on as the ticket.
                return key;
            }
            catch (AggregateException ex)
            {
                // Flatten unwraps nested AggregateExceptions, so the log shows the underlying
                // error rather than the wrapper.
                var innerException = ex.Flatten().InnerException;
                CloudFormsTracer.Tracer.WriteError("[cloudAuthenticator] Failed to obtain a ticket for a password. The error was: {0}", innerException);
            }
            catch (Exception ex)
            {
                CloudFormsTracer.Tracer.WriteError("[cloudAuthenticator] Failed to obtain a ticket for a password. The error was: {0}", ex);
            }

            // Null tells Authenticate and ChangePassword that no ticket exists, and both then
            // return failure results.
            return null;
        }
    }
}
