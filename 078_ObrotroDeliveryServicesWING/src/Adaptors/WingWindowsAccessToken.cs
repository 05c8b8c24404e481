using System.Security.Principal;
using com.obrotro.authentication.tokens;
using Obrotro.DeliveryServices.WING.Exceptions;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    /// <summary>
    /// Represents an access token in Windows Integrated Mode
    /// </summary>
    public class WingWindowsAccessToken : WingSIDBasedAccessToken
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WingWindowsAccessToken"/> class
        /// </summary>
        /// <param name="token">
        /// The underlying WING token that was created by a WING authentication provider
        /// </param>
        /// <param name="authConfig">
        /// The authentication configuration settings
        /// </param>
        public WingWindowsAccessToken(WindowsToken token, WingAuthenticationConfiguration authConfig)
            : base(token)
        {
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
            if (authConfig.RestrictDomains)
            {
                // The check uses the short domain, so LoginDomains must hold short names and not
                // fully qualified ones.
                var domain = this.WindowsToken.ShortDomain;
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
            get { return this.WindowsToken.ShortUserName; }
        }

        /// <summary>
        /// Gets the domain portion of the username, does not include the '\'. For a
        /// machine token this represents the machine name
        /// </summary>
        public string Domain
        {
            get { return this.WindowsToken.ShortDomain; }
        }

        /// <summary>
        /// Gets the WindowsIdentity representing the token, this can be used in 
        /// impersonation calls to access native Windows resources
        /// </summary>
        public WindowsIdentity WindowsIdentity
        {
            get { return this.WindowsToken.WindowsIdentity; }
        }

        /// <summary>
        /// Gets the WindowsToken
        /// </summary>
        protected WindowsToken WindowsToken => this.Token as WindowsToken;
    }
}
