/*
 * Builds the cloud identity service after checking that the cloud and trust settings are present.
 * Authentication settings are optional: when null, the parser's default settings are used, so
 * CloudIdentityService.Create always receives a value.
 */
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration;
using Obrotro.DeliveryServices.Security.Authentication.Configuration;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService
{
    public static class CloudIdentityServiceFactory
    {
        public static IIdentityService Create(CloudAuthenticationSettings cloudAuthenticationSettings, AuthenticationSettings authenticationSettings, TrustSettings trustSettings)
        {
            if (cloudAuthenticationSettings == null) throw new System.ArgumentNullException("cloudAuthenticationSettings");

            if (trustSettings == null) throw new System.ArgumentNullException("trustSettings");

            return CloudIdentityService.Create(cloudAuthenticationSettings, authenticationSettings ?? AuthenticationSettingsConfigurationParser.DefaultAuthenticationSettings, trustSettings);
        }
    }
}
