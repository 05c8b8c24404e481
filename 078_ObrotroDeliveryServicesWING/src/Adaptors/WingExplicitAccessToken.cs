using System;
using System.Collections.Generic;
using com.obrotro.authentication.tokens;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    /// <summary>
    /// Represents a token that stores usernames and passwords, including UPN and UDP credentials
    /// </summary>
    public abstract class WingExplicitAccessToken : WingSIDBasedAccessToken
    {
        /// <summary>
        /// Internally created object, set up only valid ExplicitAccessToken tokens
        /// </summary>
        internal WingExplicitAccessToken(ChangeablePasswordBasedAccessToken token)
            : base(token as SIDBasedToken)
        {
        }

        /// <summary>
        /// Check if the one of the enabled suffixes conincide with UPN
        /// </summary>
        /// <param name="suffix">
        /// The UPN extracted from user login attempt.
        /// </param>
        /// <param name="suffixes">
        /// The enabled UPN for all domains.
        /// </param>
        /// <returns>
        /// True - if either the suffix is empty or suffix matches is one
        /// of the UPN supported, false otherwise.
        /// </returns>
        protected static bool IsValidUPNSuffix(string suffix, List<string> suffixes)
        {
            // A null suffix always fails; suffixes must not be null when suffix is non-null. An
            // empty list also yields false, despite the summary, so callers skip this check when
            // no suffixes are configured.
            if (suffix != null)
            {
                foreach (string s in suffixes)
                {
                    // Matching ignores case, so "Example.COM" matches "example.com".
                    if (s.Equals(suffix, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the user or machine name portion of the credentials.  For a user token
        /// this represents the full UPN username, e.g. admin, admin@mydomain.com or mydomain\admin.
        /// For a machine token this represents full machine name, e.g. PDC, PDC.mydomain.com or
        /// mydomain\PDC
        /// </summary>
        public string UserName
        {
            get
            {
                // The null-conditional yields null when the token is not a
                // ChangeablePasswordBasedAccessToken.
                return this.ExplicitToken?.ShortUserName;
            }
        }

        /// <summary>
        /// Gets the password portion of the credentials.
        /// </summary>
        public string Password
        {
            get
            {
                return this.ExplicitToken?.Password;
            }
        }

        /// <summary>
        /// Gets the ExplicitToken
        /// </summary>
        protected ChangeablePasswordBasedAccessToken ExplicitToken => this.Token as ChangeablePasswordBasedAccessToken;
    }
}
