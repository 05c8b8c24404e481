// Written for the build from its callers (AthenaTokenClientAsync, AthenaUserInfoClientAsync): what the Athena discovery
// document says its token and user info endpoints support, read as 225's discovery extensions read an OIDC document.
namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Discovery
{
    public static class AthenaOidcDiscoveryExtensions
    {
        /// <summary>
        /// Whether the token endpoint takes the client secret as form fields (client_secret_post).
        /// </summary>
        public static bool TokenEndpointSupportsSecretPost(this AthenaOidcDiscovery discovery)
        {
            return discovery.TokenEndpointAuthenticationMethodsSupported != null
                   && discovery.TokenEndpointAuthenticationMethodsSupported.Contains("client_secret_post");
        }

        /// <summary>
        /// Whether the token endpoint takes the client secret as basic authentication (client_secret_basic).
        /// </summary>
        public static bool TokenEndpointSupportsSecretBasic(this AthenaOidcDiscovery discovery)
        {
            return discovery.TokenEndpointAuthenticationMethodsSupported != null
                   && discovery.TokenEndpointAuthenticationMethodsSupported.Contains("client_secret_basic");
        }

        /// <summary>
        /// Whether the document names a user info endpoint.
        /// </summary>
        public static bool UserInfoEndpointSupported(this AthenaOidcDiscovery discovery)
        {
            return !string.IsNullOrWhiteSpace(discovery.UserInfoEndpoint);
        }
    }
}
