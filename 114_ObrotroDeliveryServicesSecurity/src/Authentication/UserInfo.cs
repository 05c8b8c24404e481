namespace Obrotro.DeliveryServices.Security.Authentication
{
    using System;
    using System.Collections.Generic;
    using Obrotro.DeliveryServices.Security.Authentication.Exceptions;

    /// <summary>
    /// The user that logs on: the identity as entered, split into its parts (domain\user or
    /// user@suffix), and its password.
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// The identity as entered.
        /// </summary>
        public string UserIdentity { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// The account name without domain or UPN suffix.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// The domain of a domain\user name, or the one given beside a bare user name.
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// The user principal name (user@suffix), when the identity is one.
        /// </summary>
        public string UserPrincipalName { get; set; }

        /// <summary>
        /// The part of a user principal name after the '@'.
        /// </summary>
        public string UpnSuffix { get; set; }

        public bool IsUserPrincipalName { get; set; }

        public bool IsDomainUserName { get; set; }

        public string UserSecurityIdentifier { get; set; }

        /// <summary>
        /// The security identifiers of the groups the user is a member of.
        /// </summary>
        public IEnumerable<string> Groups { get; set; }

        /// <summary>
        /// Whether the password may be passed through to resources; null when not stated.
        /// </summary>
        public bool? IsPasswordForPassthrough { get; set; }

        /// <summary>
        /// Set by the authenticator when the user's password has expired.
        /// </summary>
        public bool PasswordExpired { get; set; }

        /// <summary>
        /// Set by an authenticator whose user information needs no SAM account name translation.
        /// </summary>
        public bool SAMTranslationNeedless { get; set; }

        /// <summary>
        /// True for user@suffix: one '@' with text on both sides and no '\'.
        /// </summary>
        public static bool IsUPN(string userIdentity)
        {
            if (string.IsNullOrEmpty(userIdentity) || userIdentity.IndexOf('\\') >= 0)
            {
                return false;
            }

            int at = userIdentity.IndexOf('@');
            return at > 0 && at < userIdentity.Length - 1 && userIdentity.IndexOf('@', at + 1) < 0;
        }

        /// <summary>
        /// Checks that <paramref name="userPrincipalName"/> is a user principal name (user@suffix) and
        /// gives the account (the whole name) and its suffix.
        /// </summary>
        /// <exception cref="InvalidCredentialsFormatException">The name is not a user principal name.</exception>
        public static void ValidateUpnAccount(string userPrincipalName, out string userAccount, out string upnSuffix)
        {
            if (!IsUPN(userPrincipalName))
            {
                throw new InvalidCredentialsFormatException(userPrincipalName);
            }

            userAccount = userPrincipalName;
            upnSuffix = userPrincipalName.Substring(userPrincipalName.IndexOf('@') + 1);
        }

        /// <summary>
        /// Splits an identity as entered: domain\user, user@suffix, or a bare user name that takes
        /// <paramref name="domain"/>, else <paramref name="authLocation"/> (the default domain), as its domain.
        /// </summary>
        /// <exception cref="ArgumentNullException">The identity is null or empty.</exception>
        /// <exception cref="ArgumentException">The identity has an empty domain or user part.</exception>
        public static UserInfo Parse(string userIdentity, string domain = null, string authLocation = null, string password = null, bool? isPasswordForPassthrough = null)
        {
            if (string.IsNullOrEmpty(userIdentity))
            {
                throw new ArgumentNullException("userIdentity");
            }

            var result = new UserInfo { UserIdentity = userIdentity, Password = password, IsPasswordForPassthrough = isPasswordForPassthrough };

            int slash = userIdentity.IndexOf('\\');
            if (slash >= 0)
            {
                result.Domain = userIdentity.Substring(0, slash);
                result.Username = userIdentity.Substring(slash + 1);
                if (result.Domain.Length == 0 || result.Username.Length == 0)
                {
                    throw new ArgumentException(userIdentity, "userIdentity");
                }
                result.IsDomainUserName = true;
            }
            else if (IsUPN(userIdentity))
            {
                int at = userIdentity.IndexOf('@');
                result.Username = userIdentity.Substring(0, at);
                result.UpnSuffix = userIdentity.Substring(at + 1);
                result.UserPrincipalName = userIdentity;
                result.IsUserPrincipalName = true;
            }
            else if (userIdentity.IndexOf('@') >= 0)
            {
                throw new ArgumentException(userIdentity, "userIdentity");
            }
            else
            {
                result.Username = userIdentity;
                result.Domain = !string.IsNullOrEmpty(domain) ? domain : authLocation;
                result.IsDomainUserName = !string.IsNullOrEmpty(result.Domain);
            }

            return result;
        }
    }
}
