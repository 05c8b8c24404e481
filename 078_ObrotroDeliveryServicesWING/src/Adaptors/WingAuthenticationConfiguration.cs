using System.Collections.Generic;

namespace Obrotro.DeliveryServices.WING.Adaptors
{
    /// <summary>
    /// Represents various sundry authentication settings
    /// </summary>
    public class WingAuthenticationConfiguration
    {
        /// <summary>
        /// Gets or sets the credential format type, either "All, "UPN" or "DomainUsername"
        /// </summary>
        public WingCredentialFormat CredentialFormat { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether we restrict logins to certain domains
        /// </summary>
        public bool RestrictDomains { get; set; }

        /// <summary>
        /// Gets or sets a list of domains to allow logins from
        /// </summary>
        public List<string> LoginDomains { get; set; }

        /// <summary>
        /// Gets or sets a list of UPN suffixes to allow logins from
        /// </summary>
        public List<string> UPNSuffixes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Kerberos delegation is enabled
        /// </summary>
        public bool KerberosDelegation { get; set; }
    }
}
