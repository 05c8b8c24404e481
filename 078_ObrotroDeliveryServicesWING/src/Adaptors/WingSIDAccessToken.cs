using com.obrotro.authentication.tokens;
using Obrotro.DeliveryServices.WING.Exceptions;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    /// <summary>
    /// Represents an access token based on a user and group SID coming from a smartcard
    /// </summary>
    public class WingSIDAccessToken : WingSIDBasedAccessToken
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WingSIDAccessToken"/> class
        /// </summary>
        /// <param name="token">
        /// The underlying WING token that was created by a WING authentication provider
        /// </param>
        /// <param name="authConfig">
        /// The authentication configuration settings
        /// </param>
        public WingSIDAccessToken(SimpleSIDToken token, WingAuthenticationConfiguration authConfig)
            : base(token)
        {
            // Validation runs inside the constructor, so a token whose domain is not allowed is
            // never handed out.
            this.Validate(authConfig);
        }

        /// <summary>
        /// Validates the token and verifies restricted domains.
        /// </summary>
        /// <param name="authConfig">
        /// The authentication configuration.
        /// </param>
        /// <exception cref="InvalidDomainException">
        /// Thrown when the domain does not match one of the allowed domains.
        /// </exception>
        private void Validate(WingAuthenticationConfiguration authConfig)
        {
            // With RestrictDomains off, any domain is accepted, a null one included.
            if (authConfig.RestrictDomains)
            {
                var domain = this.SIDToken.Domain;
                // The check is case-insensitive, and a null domain always fails; LoginDomains must
                // not be null here.
                if (!IsValidDomain(domain, authConfig.LoginDomains))
                {
                    throw new InvalidDomainException();
                }
            }
        }

        /// <summary>
        /// Gets the user or machine name portion of the credentials.  For a user token
        /// this represents full username, i.e. DOMAIN\Johndoe would be returned.  For a
        /// machine token this represents the machine name
        /// </summary>
        public string UserName
        {
            get { return this.SIDToken.ShortUserName; }
        }

        /// <summary>
        /// Gets the domain portion of the username, does not include the '\'.  For a
        /// machine token this represents the machine name
        /// </summary>
        public string Domain
        {
            get { return this.SIDToken.Domain; }
        }

        /// <summary>
        /// Gets the SIDToken
        /// </summary>
        protected SimpleSIDToken SIDToken => this.Token as SimpleSIDToken;
    }
}
