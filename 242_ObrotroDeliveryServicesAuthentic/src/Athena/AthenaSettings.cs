/*
 * Holds the runtime Athena settings and reports through IsValid whether every required value is
 * present.
 */
using System;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Configuration.Athena
{
    public class AthenaSettings
    {
        public string AuthDomain { get; set; }
        public Uri DiscoveryEndpoint { get; set; }
        public AthenaClientSettings ClientSettings { get; set; }

        public bool IsValid
        {
            get
            {
                return !string.IsNullOrEmpty(AuthDomain) &&
                    DiscoveryEndpoint != null &&
                    DiscoveryEndpoint.IsAbsoluteUri &&
                    DiscoveryEndpoint.Scheme.Equals(Uri.UriSchemeHttps) &&
                    ClientSettings != null &&
                    !string.IsNullOrEmpty(ClientSettings.Id) &&
                    !string.IsNullOrEmpty(ClientSettings.Secret);
            }
        }
    }
}
