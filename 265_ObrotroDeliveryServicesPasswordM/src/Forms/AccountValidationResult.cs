/*
 * Turns a username and domain into a status that says whether the account may use self-service,
 * and on success it also carries the parsed user. The string overload rejects blank input, parses
 * the name together with the domain, and maps parse exceptions to statuses. It then hands the
 * parsed user to the second overload. That overload checks that the name is a domain user name,
 * asks the password manager to validate it, and converts each known service exception into a
 * status. A null password manager throws instead of giving a status, and exceptions not caught
 * here propagate to the caller.
 */
using System;
using Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.Diagnostics;
using Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.PasswordManager;
using Obrotro.DeliveryServices.Security.Authentication;
using Obrotro.DeliveryServices.PasswordManager.SoapClient;
using Obrotro.DeliveryServices.Security.Authentication.Exceptions;

namespace Obrotro.DeliveryServices.PasswordManager.SelfServiceAccountManagement.Forms
{
    public class AccountValidationResult
    {
        /// <summary>
        /// Success is the only value whose result also carries User; every other value leaves User
        /// null.
        /// </summary>
        public enum AccountValidationStatus
        {
            Success,
            EmptyUsername,
            EmptyDomain,
            InvalidDomain,
            InvalidCredentialFormat,
            NotSamAccountName,
            UserLockedOutOfSelfService,
            PasswordManagerCommsFailed,
            PasswordManagerRejected,
        }


        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public AccountValidationStatus Status { get; set; }


        /// <summary>
        /// Gets or sets the user.
        /// </summary>
        /// <value>The user.</value>
        public UserInfo User { get; set; }


        /// <summary>
        /// Validates the user.
        /// </summary>
        /// <param name="passwordManager">The password manager.</param>
        /// <param name="username">The username.</param>
        /// <param name="domain">The domain.</param>
        /// <returns>AccountValidationResult.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static AccountValidationResult ValidateUser(IPasswordManager passwordManager, string username, string domain)
        {
            if (null == passwordManager)
            {
                throw new ArgumentNullException("passwordManager");
            }

            // Checked before parsing, so null or whitespace-only input returns EmptyUsername
            // without reaching UserInfo.Parse.
            if (string.IsNullOrWhiteSpace(username))
            {
                return new AccountValidationResult {Status = AccountValidationStatus.EmptyUsername};
            }

            try
            {
                // Parse combines the username with the domain argument; its failures arrive as the
                // three exceptions caught below, each mapped to its own status.
                var user = UserInfo.Parse(username, domain);

                if (!user.IsDomainUserName)
                {
                    return new AccountValidationResult {Status = AccountValidationStatus.NotSamAccountName};
                }

                // The delegated overload repeats the null and domain-user checks, which already
                // pass at this point, before contacting the service.
                return ValidateUser(passwordManager, user);
            }
            catch (BlankUsernameException)
            {
                return new AccountValidationResult {Status = AccountValidationStatus.EmptyUsername};
            }
            catch (MissingDomainException)
            {
                return new AccountValidationResult {Status = AccountValidationStatus.EmptyDomain};
            }
            catch (InvalidDomainException)
            {
                return new AccountValidationResult {Status = AccountValidationStatus.InvalidDomain};
            }
        }


        /// <summary>
        /// Validates the user with the Password Manager service.
        /// </summary>
        /// <param name="passwordManager">The password manager.</param>
        /// <param name="user">The user.</param>
        /// <returns>The validation result.</returns>
        public static AccountValidationResult ValidateUser(IPasswordManager passwordManager, UserInfo user)
        {
            if (null == passwordManager)
            {
                throw new ArgumentNullException("passwordManager");
            }

            // A null user is reported as a missing username rather than an argument error, unlike
            // a null password manager.
            if (null == user)
            {
                return new AccountValidationResult { Status = AccountValidationStatus.EmptyUsername };
            }

            try
            {
                if (!user.IsDomainUserName)
                {
                    return new AccountValidationResult { Status = AccountValidationStatus.NotSamAccountName };
                }

                // The return value is not used; validation counts as passed when no exception is
                // thrown, so each rejection must surface as one of the exceptions caught below.
                passwordManager.ValidateUser(user.Username, user.Domain);
                return new AccountValidationResult { Status = AccountValidationStatus.Success, User = user };
            }
            catch (InvalidCredentialsFormatException)
            {
                return new AccountValidationResult { Status = AccountValidationStatus.InvalidCredentialFormat };
            }
            catch (ServiceCommunicationException communicationException)
            {
                // Communication failures are the only outcome logged here; the other caught
                // exceptions map to a status without logging.
                PasswordManagerLogger.PasswordManagerCommunicationFailed(communicationException);
                return new AccountValidationResult { Status = AccountValidationStatus.PasswordManagerCommsFailed };
            }
            catch (UserLockedOutException)
            {
                return new AccountValidationResult { Status = AccountValidationStatus.UserLockedOutOfSelfService };
            }
            catch (TaskDeniedException)
            {
                return new AccountValidationResult { Status = AccountValidationStatus.PasswordManagerRejected };
            }
        }
    }
}
