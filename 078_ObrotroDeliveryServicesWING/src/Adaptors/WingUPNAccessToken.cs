using com.obrotro.authentication.tokens;
using Obrotro.DeliveryServices.WING.Exceptions;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    /// <summary>
    /// Represents an access token based on usernames, passwords and domains (specifically 
    /// UPN credentials)
    /// </summary>
    public class WingUPNAccessToken : WingExplicitAccessToken
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WingUPNAccessToken"/> class
        /// </summary>
        /// <param name="token">
        /// The underlying WING token that was created by a WING authentication provider
        /// </param>
        /// <param name="authConfig">
        /// The authentication configuration settings
        /// </param>
        public WingUPNAccessToken(UPNCredentials token, WingAuthenticationConfiguration authConfig)
            : base(token)
        {
            this.Validate(authConfig);
        }

        /// <summary>
        /// Validates the UPN based on the credential format and optionally the allowed UPN suffixes.
        /// </summary>
        /// <param name="authConfig">
        /// The authentication config.
        /// </param>
        /// <exception cref="InvalidDomainException">
        /// If the token is not allowed to be used
        /// </exception>
        private void Validate(WingAuthenticationConfiguration authConfig)
        {
            // If the user is trying to login with UPN credentials, but UPN credentials 
            // are not allowed, then we return an error message to that effect
            var userCredentialFormat = authConfig.CredentialFormat;
            if ((userCredentialFormat == WingCredentialFormat.All) || (userCredentialFormat == WingCredentialFormat.UPN))
            {
                var suffixes = authConfig.UPNSuffixes;
                // An empty suffix list turns the check off, so any UPN suffix is accepted.
                if (suffixes.Count > 0)
                {
                    // You can have many suffixes configured, but only one suffix in 
                    // each UPN (e.g. admin@example.edu and so on)
                    var suffix = this.UPNToken.FullDomain;

                    // Validate the UPN suffix against the configured suffixes.
                    if (!IsValidUPNSuffix(suffix, authConfig.UPNSuffixes))
                    {
                        throw new InvalidDomainException();
                    }
                }
            }
            else
            {
                // Under the DomainUsername format, UPN credentials are refused even when they are
                // valid.
                throw new UPNCredentialsDisallowedException();
            }
        }

        /// <summary>
        /// Gets the domain portion of the username, does not include the '\'. 
        /// For a machine token this represents the machine name
        /// </summary>
        public string ShortDomain
        {
            get { return this.UPNToken.ShortDomain; }
        }

        /// <summary>
        /// Gets the full of the username, does not include the '\'. 
        /// </summary>
        public string FullDomain
        {
            get { return this.UPNToken.FullDomain; }
        }

        /// <summary>
        /// Gets the UPN (full mail).
        /// </summary>
        /// <remarks>
        /// ShortUserName + Delimiter + Domain.
        /// </remarks>
        public string UPN
        {
            get { return this.UPNToken.UPN; }
        }

        /// <summary>
        /// Gets the UPNToken
        /// </summary>
        protected UPNCredentials UPNToken => this.Token as UPNCredentials;
    }
}
