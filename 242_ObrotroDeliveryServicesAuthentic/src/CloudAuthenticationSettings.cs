/*
 * Carries the resolved cloud authentication settings and answers which of the three authentication
 * methods is selected.
 */
using System;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.Configuration.WebView;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Configuration
{
    using Athena;

    public class CloudAuthenticationSettings
    {
        /// <summary>
        /// These three strings are also the only values the section's allowed-strings validator
        /// lists for authMethod.
        /// </summary>
        public const string AuthMethodUsernamePassword = "usernamePassword";
        public const string AuthMethodSaml = "saml";
        public const string AuthMethodAthena = "athena";

        public string AuthenticationMethod { get; set; }
        public IdentityServiceSettings IdentityService { get; set; }
        public TwoFactorSettings TwoFactor { get; set; }
        public SamlSettings Saml { get; set; }
        /// <summary>
        /// The section always builds Athena, but leaves Saml null unless the method is saml.
        /// </summary>
        public AthenaSettings Athena { get; set; }
        public WebViewSettings WebViewSettings { get; set; }

        /// <summary>
        /// Comparisons ignore case, so "SAML" makes IsSaml true; a null or unknown
        /// AuthenticationMethod makes all three checks false.
        /// </summary>
        public bool IsUsernamePassword()
        {
            return AuthMethodUsernamePassword.Equals(AuthenticationMethod, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsSaml()
        {
            return AuthMethodSaml.Equals(AuthenticationMethod, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsAthena()
        {
            return AuthMethodAthena.Equals(AuthenticationMethod, StringComparison.OrdinalIgnoreCase);
        }
    }
}
