using com.obrotro.authentication.tokens;
using Obrotro.DeliveryServices.WING.Exceptions;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    /// <summary>
    /// Represents an access token based on usernames, passwords and domains (specifically 
    /// UDP credentials)
    /// </summary>
    public class WingUDPAccessToken : WingExplicitAccessToken
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WingUDPAccessToken"/> class
        /// </summary>
        /// <param name="token">
        /// The underlying WING token that was created by a WING authentication provider
        /// </param>
        /// <param name="authConfig">
        /// The authentication configuration settings
        /// </param>
        public WingUDPAccessToken(UserDomainPasswordCredentials token, WingAuthenticationConfiguration authConfig)
            : base(token)
        {
            this.Validate(authConfig);
        }

        /// <summary>
        /// Validates the UDP token, verifies the supported credential format. Also verifies restricted domains.
        /// </summary>
        /// <param name="authConfig">
        /// The authentication configuration.
        /// </param>
        /// <exception cref="InvalidDomainException">
        /// if restrict domains is enabled and the user is trying to log in with a domain name that is not in the
        /// list of allowed domains
        /// </exception>
        /// <exception cref="UDPCredentialsDisallowedException">
        /// if the credentials are not permitted by the UserDomainPassword login method
        /// </exception>
        private void Validate(WingAuthenticationConfiguration authConfig)
        {
            // If the user is trying to login with UDP credentials, but UDP credentials are not
            // allowed, then we return an error message to that effect
            var userCredentialFormat = authConfig.CredentialFormat;
            // UDP credentials are allowed only under the All or DomainUsername formats; any other
            // format rejects them outright.
            if ((userCredentialFormat == WingCredentialFormat.All) || (userCredentialFormat == WingCredentialFormat.DomainUsername))
            {
                // If the login domain needs to be restricted, and its not in the permitted list of domains
                // then we must fail with an appropriate exception
                if (authConfig.RestrictDomains)
                {
                    // The domain is checked only when restriction is enabled, case-insensitively,
                    // and a null domain is rejected.
                    var domain = this.UDPToken.Domain;
                    if (!IsValidDomain(domain, authConfig.LoginDomains))
                    {
                        throw new InvalidDomainException();
                    }
                }
            }
            else
            {
                throw new UDPCredentialsDisallowedException();
            }
        }

        /// <summary>
        /// Gets the domain portion of the username, does not include the '\'. 
        /// For a machine token this represents the machine name
        /// </summary>
        public string Domain
        {
            get { return this.UDPToken.Domain; }
        }

        /// <summary>
        /// Gets the UDPToken
        /// </summary>
        protected UserDomainPasswordCredentials UDPToken => this.Token as UserDomainPasswordCredentials;
    }
}
