using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Authentication.OpenIDConnect.Configuration;
using Obrotro.DeliveryServices.Authentication.OpenIDConnect.Discovery;
using Obrotro.DeliveryServices.Authentication.OpenIDConnect.Helpers;
using Obrotro.DeliveryServices.Authentication.OpenIDConnect.Tokens;

namespace Obrotro.DeliveryServices.Authentication.OpenIDConnect
{
    /// <summary>
    /// Public static class for getting a token response from an <see cref="OidcDiscovery"/> endpoint.
    /// </summary>
    public static class TokenClient
    {
        /// <summary>
        /// Gets a contents for a token for the given discovery document and request code.
        /// </summary>
        /// <param name="discovery">Discovery document.</param>
        /// <param name="clientSettings">OIDC client settings.</param>
        /// <param name="redirectUri">Must match the redirect URI that was used when getting the <paramref
        ///     name="code"/>.</param>
        /// <param name="code">Response to authorization-code authentication flow request.</param>
        /// <returns>The resulting token contents.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="clientSettings" /> was <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="code" /> was blank.</exception>
        /// <remarks>Only works for Basic or Post secret types currently.</remarks>
        public static string GetToken(this OidcDiscovery discovery, OidcClientSettings clientSettings,
            string redirectUri, string code)
        {
            // Client settings are needed for both the Basic header and the posted credentials.
            if (clientSettings == null)
            {
                throw new ArgumentNullException(nameof(clientSettings));
            }
            if (string.IsNullOrWhiteSpace(code))
            {
                throw new ArgumentNullException(nameof(code));
            }

            // Returns null when the provider advertises neither client_secret_post nor
            // client_secret_basic, since no other authentication method is implemented.
            if (!discovery.TokenEndpointSupportsSecretPost() && !discovery.TokenEndpointSupportsSecretBasic())
            {
                return null;
            }

            // When both methods are advertised, Basic is preferred and the credentials are not
            // also posted in the form.
            if (discovery.TokenEndpointSupportsSecretBasic())
            {
                // This sets the header on the shared static client, so it applies to every later
                // request made through it.
                HttpClient.DefaultRequestHeaders.Authorization = CreateAuthenticationHeader(clientSettings);
            }

            var formValues = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("grant_type", "authorization_code"),
                new KeyValuePair<string, string>("code", code),
                new KeyValuePair<string, string>("redirect_uri", redirectUri)
            };

            // Credentials go in the form body only when Basic is not available, so they are never
            // sent both ways.
            if (discovery.TokenEndpointSupportsSecretPost() && !discovery.TokenEndpointSupportsSecretBasic())
            {
                formValues.Add(new KeyValuePair<string, string>("client_id", clientSettings.Name));
                formValues.Add(new KeyValuePair<string, string>("client_secret", clientSettings.Secret));
            }

            // The async post is run synchronously to keep this method's signature blocking.
            return AsyncHelper.RunSync(() => GetTokenContents(discovery.TokenEndpoint, formValues));
        }

        /// <summary>
        /// Static client for use on all requests.
        /// </summary>
        private static readonly HttpClient HttpClient;

        /// <summary>
        /// Static constructor.  Fills in the only default header for the client which is application/json in Accept.
        /// </summary>
        static TokenClient()
        {
            // One client is created for the life of the type and reused for all token requests.
            HttpClient = new HttpClient();
            HttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// Extension method over <see cref="OidcClientSettings" /> that creates an
        ///     <see cref="AuthenticationHeaderValue"/> for the current client/secret pair.
        /// </summary>
        /// <param name="clientSettings">Settings to operate on.</param>
        /// <returns>An authentication header for the client settings.</returns>
        private static AuthenticationHeaderValue CreateAuthenticationHeader(this OidcClientSettings clientSettings)
        {
            // Name and secret are joined with a colon and base64 encoded as Basic authentication
            // expects, for example "app:pw" gives "YXBwOnB3".
            var encodedValue = System.Text.Encoding.ASCII.GetBytes($"{clientSettings.Name}:{clientSettings.Secret}");
            return new AuthenticationHeaderValue("Basic", Convert.ToBase64String(encodedValue));
        }

        private static async Task<string> GetTokenContents(string endpoint,
            IEnumerable<KeyValuePair<string, string>> formValues)
        {
            using (var response = await HttpClient.PostAsync(endpoint, new FormUrlEncodedContent(formValues)))
            {
                // Any non-success status gives null, so callers cannot tell an error response from
                // other failures.
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }

                var contents = await response.Content.ReadAsStringAsync();
                return contents;
            }
        }
    }
}
