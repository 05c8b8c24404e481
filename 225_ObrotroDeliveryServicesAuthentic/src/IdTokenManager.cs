using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Obrotro.DeliveryServices.Authentication.OpenIDConnect.Configuration;
using Obrotro.DeliveryServices.Authentication.OpenIDConnect.Discovery;
using Obrotro.DeliveryServices.Authentication.OpenIDConnect.Diagnostics;
using Obrotro.DeliveryServices.Authentication.OpenIDConnect.Tokens;
using Obrotro.DeliveryServices.CoreUtilities;
using JwtHeader = Obrotro.DeliveryServices.Authentication.OpenIDConnect.Tokens.JwtHeader;

namespace Obrotro.DeliveryServices.Authentication.OpenIDConnect
{
    /// <summary>
    /// Manager for handling OIDC authorization-code responses and issuing authorization request URIs.
    /// </summary>
    public class OidcManager
    {
        /// <summary>
        /// Settings used for this manager.
        /// </summary>
        public OpenIdConnectSettings Settings { get; private set; }

        /// <summary>
        /// Discovery document, successfully fetched, for this manager.
        /// </summary>
        public OidcDiscovery DiscoveryDocument { get; private set; }

        /// <summary>
        /// Json web key set, successfully fetched, for this manager.
        /// </summary>
        public JsonWebKeys Keys { get; private set; }

        /// <summary>
        /// Constructor for <see cref="OidcManager"/>.
        /// Will retrieve the discovery document and key set from the discovery endpoint found in <paramref
        ///     name="oidcSettings"/>.
        /// </summary>
        /// <param name="oidcSettings">Settings to use with this manager.</param>
        /// <exception cref="ArgumentNullException"><paramref name="oidcSettings"/> was <c>null</c>.</exception>
        public OidcManager(OpenIdConnectSettings oidcSettings)
        {
            // A manager without settings has nothing to fetch or validate against, so this is
            // rejected at once.
            if (oidcSettings == null)
            {
                throw new ArgumentNullException(nameof(oidcSettings));
            }

            Settings = oidcSettings;

            // With no discovery endpoint the manager still constructs, but DiscoveryDocument and
            // Keys stay null and IsConfiguredForCodeFlow reports false.
            if (Settings.DiscoveryEndpoint == null)
            {
                return;
            }

            // Any failure while fetching discovery or keys is swallowed, so the manager always
            // constructs; callers must check IsConfiguredForCodeFlow before relying on
            // DiscoveryDocument.
            try
            {
                // FromEndpoint returns null on a non-success status, in which case reading
                // KeySetEndpoint on the next line throws and is caught below, leaving both
                // properties null.
                DiscoveryDocument = OidcDiscovery.FromEndpoint(Settings.DiscoveryEndpoint.ToString());
                // Keys is left null when the discovery document names no key set endpoint.
                Keys = !string.IsNullOrWhiteSpace(DiscoveryDocument.KeySetEndpoint)
                    ? JsonWebKeys.FromEndpoint(DiscoveryDocument.KeySetEndpoint)
                    : null;
            }
            catch (Exception)
            {
                // continue on without likely settings....
            }
        }

        /// <summary>
        /// Encodes utf-8 over a combination of the security token service endpoint, given relay state and some
        ///     parameters.
        /// </summary>
        /// <param name="redirectUri">URI to which user is redirected after having authenticated.</param>
        /// <param name="relayState">User session state.</param>
        /// <returns>String-encoded authentication request suitable for using as-is in a redirect.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="redirectUri" /> was <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="relayState" /> was <c>null</c>.</exception>
        public string GetOidcAuthenticationRequestUri(string redirectUri, string relayState)
        {
            // Blank strings are rejected the same way as null, so whitespace-only values also
            // raise ArgumentNullException.
            if (string.IsNullOrWhiteSpace(redirectUri))
            {
                throw new ArgumentNullException(nameof(redirectUri));
            }
            if (string.IsNullOrWhiteSpace(relayState))
            {
                throw new ArgumentNullException(nameof(relayState));
            }

            // Returns null rather than throwing when discovery or client credentials are
            // incomplete, so callers must handle a null redirect target.
            if (!IsConfiguredForCodeFlow)
            {
                return null;
            }

            // Only the redirect URI is URL-encoded here; the client name and relay state are
            // inserted as given.
            return string.Format("{0}?client_id={1}&redirect_uri={2}&response_mode=form_post&response_type=code&"
                                 + "scope=openid&state={3}",
                DiscoveryDocument.AuthorizationEndpoint,
                Settings.ClientSettings.Name,
                redirectUri.UrlDataEncode(),
                relayState);
        }

        /// <summary>
        /// Contacts the token endpoint and gets the token response contents (on success) for the given code and
        ///     redirect URI.
        /// </summary>
        /// <param name="code">Code that was returned from the authorization endpoint.</param>
        /// <param name="redirectUri">Must match the redirect URI that was used when getting the <paramref name="code"/>.
        ///     This is an odd requirement but comes from: http://tools.ietf.org/html/rfc6749#page-16.</param>
        /// <returns>The token response contents or <c>null</c> for failure to acquire token.</returns>
        /// <remarks>Only works for Basic or Post secret types currently.</remarks>
        public string GetTokenFromCode(string code, Uri redirectUri)
        {
            // A blank code or missing redirect URI returns null before the token endpoint is
            // contacted.
            if (string.IsNullOrWhiteSpace(code) || redirectUri == null)
            {
                return null;
            }

            // DiscoveryDocument is passed as is, so this depends on the manager having fetched
            // discovery successfully.
            return TokenClient.GetToken(DiscoveryDocument, Settings.ClientSettings, redirectUri.ToString(), code);
        }

        /// <summary>
        /// True only when the authorization and token endpoints are known and the client has both a
        /// name and a secret; all three methods that talk to the provider depend on these.
        /// </summary>
        public bool IsConfiguredForCodeFlow
        {
            get
            {
                return DiscoveryDocument != null && !string.IsNullOrWhiteSpace(DiscoveryDocument.AuthorizationEndpoint)
                       && !string.IsNullOrWhiteSpace(DiscoveryDocument.TokenEndpoint) && Settings.ClientSettings != null
                       && !string.IsNullOrWhiteSpace(Settings.ClientSettings.Name)
                       && !string.IsNullOrWhiteSpace(Settings.ClientSettings.Secret);
            }
        }

        /// <summary>
        /// Process an OIDC authorization code response for an id-token.
        /// Will validate the signature on the first returned signing key, if more than one to choose from.
        /// </summary>
        /// <param name="response">The response contents.</param>
        /// <returns>The result which will always be <c>null</c> if validation was not successful.</returns>
        public OidcResult ProcessOidcAuthorizationCodeResponse(string response)
        {
            // The response is expected to be base64 text holding the token endpoint's JSON, as
            // decoded below.
            if (string.IsNullOrWhiteSpace(response))
            {
                OidcTracer.Tracer.WriteError("[OidcManager.ProcessOidcAuthorizationCodeResponse] No response to "
                                             + "process?");
                return null;
            }

            OidcToken oidcToken = null;
            try
            {
                // Both a bad base64 decode and a JSON deserialization error end in the catch below
                // and yield null.
                oidcToken = OidcToken.FromJson(response.StringFromBase64());
            }
            catch (Exception e)
            {
                OidcTracer.Tracer.WriteError("[OidcManager.ProcessOidcAuthorizationCodeResponse] Failed to "
                                             + "deserialize the token, the error was: {0}",
                    e);
                return null;
            }
            // The token response may carry only an access token; without an id_token there is no
            // identity to validate.
            if (string.IsNullOrWhiteSpace(oidcToken.IdToken))
            {
                OidcTracer.Tracer.WriteError("[OidcManager.ProcessOidcAuthorizationCodeResponse] An id_token was not "
                                             + "found.");
                return null;
            }

            // A signed JWT has exactly three dot-separated parts: header, payload and signature.
            var pieces = oidcToken.IdToken.Split('.');
            if (pieces.Length != 3)
            {
                OidcTracer.Tracer.WriteError("[OidcManager.ProcessOidcAuthorizationCodeResponse] Only signed id tokens "
                                             + "accepted.");
                return null;
            }
            // The header is base64url encoded, so the web-safe decoder is used rather than plain
            // base64.
            var headerJson = Encoder.GetString(pieces[0].FromWebsafeBase64());
            var header = JwtHeader.FromJson(headerJson);

            // Only RS256 is accepted, so HS256 and "none" tokens are refused before any key
            // lookup.
            if (!header.IsAlgorithmRs256)
            {
                OidcTracer.Tracer.WriteError("[OidcManager.ProcessOidcAuthorizationCodeResponse] Only RSA signed tokens "
                                             + "accepted, {0} not yet implemented", header.Algorithm);
                return null;
            }

            // The certificate chain is chosen from the fetched key set using the header's key
            // hints.
            var certificates = Keys.FindCertificateChainForJwt(header);
            if (certificates == null || certificates.Count == 0)
            {
                OidcTracer.Tracer.WriteError("[OidcManager.ProcessOidcAuthorizationCodeResponse] No appropriate "
                                             + "signing key found in the discovery document.");
                return null;
            }

            var handler = new JwtSecurityTokenHandler();
            SecurityToken validatedToken;
            // Issuer must match the discovery document and audience must match the client name;
            // only the first certificate in the chain is used as the signing key.
            ClaimsPrincipal principal = handler.ValidateToken(oidcToken.IdToken,
                new TokenValidationParameters
                {
                    ValidIssuer = DiscoveryDocument.Issuer,
                    ValidAudience = Settings.ClientSettings.Name,
                    IssuerSigningTokens = new List<X509SecurityToken> { new X509SecurityToken(certificates[0]) }
                }, out validatedToken);

            // Reached only after ValidateToken returns, so the name logged comes from a validated
            // token.
            OidcTracer.Tracer.WriteVerbose("[OidcManager.ValidateSecurityToken] Token validated for: {0}",
                principal.Identity.Name);

            return new OidcResult {Principal = principal, Token = oidcToken, Name = principal.Identity.Name};
        }

        /// <summary>
        /// UTF-8 encoder.
        /// </summary>
        public static readonly Encoding Encoder = new UTF8Encoding();
    }

    /// <summary>
    /// Represents a wrapper of the id token response and the claims principal that this manager can extract from it
    ///     given the settings.
    /// </summary>
    public class OidcResult
    {
        /// <summary>
        /// Claims principal extracted from id token, inside the wrapped token, for this result.
        /// </summary>
        /// <seealso cref="OidcToken.IdToken" />
        public ClaimsPrincipal Principal { get; set; }

        /// <summary>
        /// The deserialized response to a code request, this could be <c>null</c> if the code passed in was
        ///     <c>null</c>.
        /// </summary>
        public OidcToken Token { get; set; }

        /// <summary>
        /// User name extracted from the principal.
        /// </summary>
        public string Name { get; set; }
    }
}
