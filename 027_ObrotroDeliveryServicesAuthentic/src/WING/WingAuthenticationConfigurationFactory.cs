namespace Obrotro.DeliveryServices.Authentication.XmlServiceAuthenticator.WING
{
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.WING.Adaptors;

    /// <summary>
    /// Generates wing authentication configurations.
    /// </summary>
    public static class WingAuthenticationConfigurationFactory
    {
        /// <summary>
        /// Creates the wing authentication configuration.
        /// </summary>
        /// <returns>A wing configuration container.</returns>
        public static WingAuthenticationConfiguration Create()
        {
            // Each call returns a new instance. Its domain and suffix lists start empty, and
            // domain restriction and Kerberos delegation are off.
            return new WingAuthenticationConfiguration
            {
                CredentialFormat = WingCredentialFormat.All,
                KerberosDelegation = false,
                LoginDomains = new List<string>(),
                RestrictDomains = false,
                UPNSuffixes = new List<string>()
            };
        }
    }
}
