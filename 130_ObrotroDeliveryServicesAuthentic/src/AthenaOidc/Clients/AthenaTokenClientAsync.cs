/*
 * Redeems an OpenID Connect authorization code at the token endpoint named in a discovery
 * document, using client credentials from settings. The constructor captures the discovery
 * document and client settings from an AthenaOidcManager. GetAthenaToken checks which client
 * authentication methods the endpoint reports and attaches the id and secret either as a default
 * Authorization header or as form fields. It then posts the form and parses a successful,
 * non-empty reply into an AthenaToken. Unsupported authentication, a non-success status and an
 * empty body each return null rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration.Athena;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Discovery;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Interfaces;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Models;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Clients
{
    /// <summary>
    /// Make requests to an OpenId Connect token endpoint.
    /// </summary>
    public class AthenaTokenClientAsync : JsonHttpClient, IAthenaTokenClientAsync
    {
        public AthenaOidcDiscovery OidcDiscovery { get; private set; }

        public AthenaClientSettings ClientSettings { get; private set; }

        /// <summary>
        /// References are captured once, so a later reassignment of the manager's DiscoveryDocument
        /// or Settings is not seen here. A missing document or missing client settings is rejected
        /// with ArgumentOutOfRangeException rather than ArgumentNullException.
        /// </summary>
        public AthenaTokenClientAsync(AthenaOidcManager oidcManager)
        {
            if (oidcManager == null)
            {
                throw new ArgumentNullException(nameof(oidcManager));
            }

            if (oidcManager.DiscoveryDocument == null)
            {
                throw new ArgumentOutOfRangeException(nameof(oidcManager));
            }

            if ((oidcManager.Settings == null) || (oidcManager.Settings.ClientSettings == null))
            {
                throw new ArgumentOutOfRangeException(nameof(oidcManager));
            }

            OidcDiscovery = oidcManager.DiscoveryDocument;
            ClientSettings = oidcManager.Settings.ClientSettings;
        }

        public async Task<AthenaToken> GetAthenaToken(string redirectUri, string code)
        {
            // Whitespace-only values count as missing and are reported as ArgumentNullException,
            // the same as null.
            if (string.IsNullOrWhiteSpace(redirectUri))
            {
                throw new ArgumentNullException(nameof(redirectUri));
            }

            if (string.IsNullOrWhiteSpace(code))
            {
                throw new ArgumentNullException(nameof(code));
            }

            // HttpClient comes from the JsonHttpClient base; without it no request can be sent.
            if (HttpClient == null)
            {
                throw new InvalidOperationException();
            }

            // If the endpoint reports neither basic nor post client authentication, the method
            // logs and returns null before any request is made.
            if (!OidcDiscovery.TokenEndpointSupportsSecretPost() && !OidcDiscovery.TokenEndpointSupportsSecretBasic())
            {
                CloudFormsLogger.LogOidcTokenNotSupportRequiredClientCredentials();
                return null;
            }

            // Setting DefaultRequestHeaders changes the HttpClient itself, so this header stays on
            // every later request sent through it.
            if (OidcDiscovery.TokenEndpointSupportsSecretBasic())
            {
                HttpClient.DefaultRequestHeaders.Authorization = CreateBasicAuthenticationHeader(ClientSettings.Id, ClientSettings.Secret);
            }

            var formKeyValues = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(AthenaConstants.GrantType, AthenaConstants.GrantTypeAuthorizationCode),
                new KeyValuePair<string, string>(AthenaConstants.Code, code),
                new KeyValuePair<string, string>(AthenaConstants.RedirectUri, redirectUri)
            };

            // Basic takes precedence: when both methods are reported, only the header carries the
            // credentials and the form gets no client_id or client_secret.
            if (OidcDiscovery.TokenEndpointSupportsSecretPost() && !OidcDiscovery.TokenEndpointSupportsSecretBasic())
            {
                formKeyValues.Add(new KeyValuePair<string, string>(AthenaConstants.ClientIdFormParameter, ClientSettings.Id));
                formKeyValues.Add(new KeyValuePair<string, string>(AthenaConstants.ClientSecretFormParameter, ClientSettings.Secret));
            }

            // The using block disposes the response. ConfigureAwait(false) keeps continuations off
            // any captured synchronization context.
            using (var response = await HttpClient.PostAsync(OidcDiscovery.TokenEndpoint, new FormUrlEncodedContent(formKeyValues)).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    CloudFormsTracer.Tracer.WriteError("[GetAthenaToken] Http Request returned status code: {0}", response.StatusCode);
                    return null;
                }

                var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // A success status with an empty or whitespace body is treated as a failed
                // redemption and returns null.
                if (!string.IsNullOrWhiteSpace(json))
                {
                    CloudFormsTracer.Tracer.WriteVerbose("OpenID Connect authorization code was redeemed.");
                    return AthenaToken.FromJson(json);
                }
                CloudFormsTracer.Tracer.WriteError("OpenID Connect authorization code was not redeemed from the token endpoint.");
                return null;
            }
        }
    }
}
