using System.Collections.Generic;

namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// The outcome of unlocking an account.
    /// </summary>
    public class ApiUnlockAccountResult
    {
        /// <summary>
        /// Whether the account was unlocked.
        /// </summary>
        public bool IsSuccessful { get; set; }

        /// <summary>
        /// Why it was not.
        /// </summary>
        public string ErrorDetails { get; set; }
    }

    /// <summary>
    /// The outcome of checking a user's credentials.
    /// </summary>
    public class ApiAuthenticateUserResult
    {
        /// <summary>
        /// Whether the credentials are valid.
        /// </summary>
        public bool IsSuccessful { get; set; }

        /// <summary>
        /// Why they are not.
        /// </summary>
        public LogonUserErrorReason ErrorDetails { get; set; }

        /// <summary>
        /// The user's SID.
        /// </summary>
        public string SecurityId { get; set; }
    }

    /// <summary>
    /// The outcome of logging a user on: the user's SID and group membership.
    /// </summary>
    public class ApiLogonUserResult
    {
        /// <summary>
        /// Whether the logon succeeded.
        /// </summary>
        public bool IsSuccessful { get; set; }

        /// <summary>
        /// Why it did not.
        /// </summary>
        public LogonUserErrorReason ErrorDetails { get; set; }

        /// <summary>
        /// The user's SID.
        /// </summary>
        public string SecurityId { get; set; }

        /// <summary>
        /// The SIDs of the user's groups.
        /// </summary>
        public List<string> UserGroupList { get; set; }
    }
}
