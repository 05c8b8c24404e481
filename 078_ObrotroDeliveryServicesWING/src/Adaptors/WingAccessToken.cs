using System;
using System.Collections.Generic;
using System.Linq;
using com.obrotro.authentication.tokens;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    /// <summary>
    /// Represents an abstract wing token.  There will be several kinds, all inheriting
    /// from this class from which you should do an instanceOf against and then
    /// retrieve the underlying token named value fields
    /// </summary>
    public abstract class WingAccessToken
    {
        /// <summary>
        /// Internally created object, set up only valid AccessToken tokens
        /// </summary>
        /// <param name="token">
        /// The token
        /// </param>
        internal WingAccessToken(AccessToken token)
        {
            // Every derived token depends on a non-null Token. A token of the wrong subtype makes
            // the typed accessors return null instead.
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            this.Token = token;
            // Only SID and Windows tokens count as passthrough; credential and guest tokens never
            // do.
            this.IsPassthrough = token is SimpleSIDToken || token is WindowsToken;
        }

        /// <summary>
        /// Gets the access token
        /// </summary>
        public AccessToken Token { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user is a smart card user. Set by the Wing InboundAuthenticationProvider 
        /// </summary>
        public bool IsSmartcard { get; set; }

        /// <summary>
        /// Gets a value indicating whether the current token is a passthrough token
        /// </summary>
        public bool IsPassthrough { get; private set; }

        /// <summary>
        /// Validates if the domain is contained in the list
        /// </summary>
        /// <param name="domain">
        /// The domain
        /// </param>
        /// <param name="domains">
        /// The list of domains
        /// </param>
        /// <returns>
        /// Whether the domain is verified
        /// </returns>
        protected static bool IsValidDomain(string domain, List<string> domains)
        {
            if (domain == null)
            {
                return false;
            }

            // The list must not be null; an empty list rejects every domain.
            return domains.Any(loginDomain => loginDomain.Equals(domain, StringComparison.OrdinalIgnoreCase));
        }
    }
}
