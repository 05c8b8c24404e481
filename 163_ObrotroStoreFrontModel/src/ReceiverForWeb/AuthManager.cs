/*
 * Holds the URL strings and login form timeout that the client settings carry for the
 * authentication manager. Clone gives a separate copy of them.
 */
using Obrotro.StoreFrontConfiguration.Model;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    public class AuthManager : FormattedConfigObject
    {
        internal string GetUserNameUrl { get; set; }
        internal string LogoffUrl { get; set; }
        public string ChangeCredentialsUrl { get; internal set; }
        public int LoginFormTimeout { get; set; }
        internal string WebviewReturnUrl { get; set; }

        internal string WebviewResumeUrl { get; set; }

        internal string AllowSelfServiceAccountManagementUrl { get; set; }

        /// <summary>
        /// Copies all seven properties, including the URLs with internal setters that other
        /// assemblies cannot assign. They are strings and an int, so the copy shares no mutable
        /// state with this instance.
        /// </summary>
        public AuthManager Clone()
        {
            return new AuthManager
            {
                ChangeCredentialsUrl = ChangeCredentialsUrl,
                GetUserNameUrl = GetUserNameUrl,
                LoginFormTimeout = LoginFormTimeout,
                LogoffUrl = LogoffUrl,
                WebviewReturnUrl = WebviewReturnUrl,
                WebviewResumeUrl = WebviewResumeUrl,
                AllowSelfServiceAccountManagementUrl = AllowSelfServiceAccountManagementUrl
            };
        }
    }
}
