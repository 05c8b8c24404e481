/*
 * Holds the identity provider values that Program extracts from SAML metadata: the sign-on and
 * logout endpoints, an artifact resolution address, and the signing certificates.
 */
namespace Obrotro.DeliveryServices.Authentication.Saml20.MetadataUpdater
{
    using System;
    using System.Collections.Generic;

    public class IdentityProviderSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IdentityProviderSettings" /> class
        /// </summary>
        public IdentityProviderSettings()
        {
            this.SingleSignOnServices = new List<Service>();
            this.SingleLogoutServices = new List<Service>();
            this.SigningCertificates = new Dictionary<string, string>();
        }

        public List<Service> SingleSignOnServices { get; private set; }

        public List<Service> SingleLogoutServices { get; private set; }

        public Uri ArtifactResolutionAddress { get; set; }

        /// <summary>
        /// Maps each certificate thumbprint to the subject's simple name. Because keys must be
        /// unique, a repeated thumbprint makes Dictionary.Add throw while the settings are parsed.
        /// </summary>
        public Dictionary<string, string> SigningCertificates { get; set; }

        public bool WantsAuthenticationRequestsSigned { get; set; }
    }
}
