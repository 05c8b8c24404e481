using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using Obrotro.DeliveryServices.Authentication.OpenIDConnect.Helpers;

namespace Obrotro.DeliveryServices.Authentication.OpenIDConnect.Discovery
{
    /// <summary>
    /// Discovery document extensions and helpers.
    /// </summary>
    public static class DiscoveryExtensions
    {
        /// <summary>
        /// Extension method on <see cref="OidcDiscovery"/> document for returning <c>true</c> if the document
        ///     supports secret-post authentication method on token endpoint.  See: 
        ///     <a href="http://openid.net/specs/openid-connect-messages-1_0.html#backchannel">http://openid.net/specs/openid-connect-messages-1_0.html#backchannel</a>
        ///     .
        /// </summary>
        /// <param name="discovery">Document to use as source.</param>
        /// <returns><c>true</c> if the document supports secret-post authentication method on token endpoint.</returns>
        public static bool TokenEndpointSupportsSecretPost(this OidcDiscovery discovery)
        {
            // A document that lists no methods supports neither, so both checks return false and
            // no token request is made.
            return discovery.TokenEndpointAuthenticationMethodsSupported != null
                   && discovery.TokenEndpointAuthenticationMethodsSupported.Contains("client_secret_post");
        }

        /// <summary>
        /// Extension method on <see cref="OidcDiscovery"/> document for returning <c>true</c> if the document
        ///     supports secret-basic authentication method on token endpoint.  See: 
        ///     <a href="http://openid.net/specs/openid-connect-messages-1_0.html#backchannel">http://openid.net/specs/openid-connect-messages-1_0.html#backchannel</a>
        ///     .
        /// </summary>
        /// <param name="discovery">Document to use as source.</param>
        /// <returns><c>true</c> if the document supports secret-basic authentication method on token endpoint.</returns>
        public static bool TokenEndpointSupportsSecretBasic(this OidcDiscovery discovery)
        {
            // The method name must match exactly, since List.Contains uses ordinal string
            // equality.
            return discovery.TokenEndpointAuthenticationMethodsSupported != null
                   && discovery.TokenEndpointAuthenticationMethodsSupported.Contains("client_secret_basic");
        }
    }

    /// <summary>
    /// Represents a single OIDC discovery document
    /// </summary>
    [DataContract]
    public class OidcDiscovery
    {
        /// <summary>
        /// The default value for <see cref="RequireRequestUriRegistration"/>.
        /// </summary>
        public const bool DefaultRequireRequestUriRegistration = true;

        #region Static members

        /// <summary>
        /// Http client for calls to the OIDC Provider.
        /// </summary>
        private static readonly HttpClient HttpClient = CreateHttpClient();

        /// <summary>
        /// The Accept header is set once on the shared client, so every discovery request asks for
        /// JSON.
        /// </summary>
        private static HttpClient CreateHttpClient()
        {
            // One client is created per type and reused for all discovery fetches.
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return httpClient;
        }

        #endregion Static members

        #region Properties

        // Required properties

        /// <summary>
        /// The issuer URI for this OIDC provider
        /// </summary>
        [DataMember(Name = "issuer")]
        public string Issuer { get; set; }

        /// <summary>
        /// The URL for the authorization_code redirect.
        /// </summary>
        [DataMember(Name = "authorization_endpoint")]
        public string AuthorizationEndpoint { get; set; }

        /// <summary>
        /// The URL for the token endpoint for grant/code trades
        /// </summary>
        [DataMember(Name = "token_endpoint")]
        public string TokenEndpoint { get; set; }

        // Recommended properties

        /// <summary>
        /// The URL for retrieving more information from this OIDC provider
        /// </summary>
        [DataMember(Name = "userinfo_endpoint")]
        public string UserInfoEndpoint { get; set; }

        /// <summary>
        /// The URL for Open ID Connect key data
        /// </summary>
        [DataMember(Name = "jwks_uri")]
        public string KeySetEndpoint { get; set; }

        /// <summary>
        /// The OIDC registration endpoint
        /// </summary>
        [DataMember(Name = "registration_endpoint")]
        public string RegistrationEndpoint { get; set; }

        /// <summary>
        /// The list of scopes supported by this provider
        /// Default list should be [openid]
        /// </summary>
        [DataMember(Name = "scopes_supported")]
        public List<string> ScopesSupported { get; set; }

        /// <summary>
        /// The list of response types supported by this provider
        /// <remarks>
        /// Default list should be [code, id_token]
        /// </remarks>
        /// </summary>
        [DataMember(Name = "response_types_supported")]
        public List<string> ResponseTypesSupported { get; set; }

        /// <summary>
        /// The list of response modes supported
        /// <remarks>
        /// Default list shuld be [form_post, fragment, query]
        /// </remarks>
        /// </summary>
        [DataMember(Name = "response_modes_supported")]
        public List<string> ResponseModesSupported { get; set; }

        /// <summary>
        /// The list of grant types supported by this provider
        /// </summary>
        [DataMember(Name = "grant_types_supported")]
        public List<string> GrantTypesSupported { get; set; }

        /// <summary>
        /// The string defining the authentication context supposted by this provider
        /// </summary>
        [DataMember(Name = "acr_values_supported")]
        public string AuthenticationContextsSupported { get; set; }

        /// <summary>
        /// The list of subject types supported by this provider.
        /// Default list [public, pairwise]
        /// </summary>
        [DataMember(Name = "subject_types_supported")]
        public List<string> SubjectTypeSupported { get; set; }

        /// <summary>
        /// The id_token signing algorithms supported by this provider
        /// </summary>
        [DataMember(Name = "id_token_signing_alg_values_supported")]
        public List<string> IdTokenSigningAlgorithmsSupported { get; set; }

        /// <summary>
        /// The id_token encryption algorithms this provider supports
        /// </summary>
        [DataMember(Name = "id_token_encryption_alg_values_supported")]
        public List<string> IdTokenEncryptionAlgorithmsSupported { get; set; }

        /// <summary>
        /// The id_token block cipher encryption content encryption algorithims this provider supports
        /// </summary>
        [DataMember(Name = "id_token_encryption_enc_values_supported")]
        public List<string> IdTokenEncryptionEncSupported { get; set; }

        /// <summary>
        /// The userinfo content signing algorithms supported by this provider
        /// </summary>
        [DataMember(Name = "userinfo_signing_alg_values_supported")]
        public List<string> UserInfoSigningAlgorithmsSupported { get; set; }

        /// <summary>
        /// The userinfo encryption algorithms this provider supports
        /// </summary>
        [DataMember(Name = "userinfo_encryption_alg_values_supported")]
        public List<string> UserInfoEncryptionAlgorithmsSupported { get; set; }

        /// <summary>
        /// The request object signing algorithms this provider supports
        /// </summary>
        [DataMember(Name = "request_object_signing_alg_values_supported")]
        public List<string> RequestObjectSigningAlgorithmsSupported { get; set; }

        /// <summary>
        /// The request object encryption algorithms this provider supports
        /// </summary>
        [DataMember(Name = "request_object_encryption_alg_values_supported")]
        public List<string> RequestObjectEncryptionAlgorithmsSupported { get; set; }

        /// <summary>
        /// The request object encryption algorithms this provider supports
        /// </summary>
        [DataMember(Name = "request_object_encryption_enc_values_supported")]
        public List<string> RequestObjectEncryptionEncSupported { get; set; }

        /// <summary>
        /// The token endpoint client authentication methods this provider supports
        /// </summary>
        [DataMember(Name = "token_endpoint_auth_methods_supported")]
        public List<string> TokenEndpointAuthenticationMethodsSupported { get; set; }

        /// <summary>
        /// Display values supported by this provider
        /// </summary>
        [DataMember(Name = "display_values_supported")]
        public List<string> DisplayValuesSupported { get; set; }

        /// <summary>
        /// Claim types supported by this provider
        /// Default list should at least be [normal]
        /// </summary>
        [DataMember(Name = "claim_types_supported")]
        public List<string> ClaimTypesSupported { get; set; }

        /// <summary>
        /// Claims supported by this provider
        /// </summary>
        [DataMember(Name = "claims_supported")]
        public List<string> ClaimsSupported { get; set; }

        /// <summary>
        /// Service documentation URL for this provider
        /// </summary>
        [DataMember(Name = "service_documentation")]
        public string ServiceDocumentation { get; set; }

        /// <summary>
        /// Claim locales supported by this provider
        /// </summary>
        [DataMember(Name = "claims_locales_supported")]
        public List<string> ClaimLocalesSupported { get; set; }

        /// <summary>
        /// User interface locales supported by this provider
        /// </summary>
        [DataMember(Name = "ui_locales_supported")]
        public List<string> UserInterfaceLocalesSupported { get; set; }

        /// <summary>
        /// Is the 'claims' paramter supported by this provider
        /// </summary>
        [DataMember(Name = "claims_parameter_supported")]
        public bool IsClaimsParameterSupported { get; set; }

        /// <summary>
        /// Is the request parameter supported by this provider
        /// </summary>
        [DataMember(Name = "request_parameter_supported")]
        public bool IsRequestParameterSupported { get; set; }

        /// <summary>
        /// Is the request_uri parameter supported by this provider
        /// </summary>
        [DataMember(Name = "request_uri_parameter_supported")]
        public bool IsRequestUriParameterSupported { get; set; }

        /// <summary>
        /// Whether request_uri values must be pre-registered with this provider
        /// </summary>
        [DataMember(Name = "require_request_uri_registration")]
        public bool? RequireRequestUriRegistration { get; set; }

        /// <summary>
        /// The URL for the public/human-readable policy for this provider
        /// </summary>
        [DataMember(Name = "op_policy_uri")]
        public string PolicyUri { get; set; }

        /// <summary>
        /// The URL for the public/human-readable terms-of-service for this provider
        /// </summary>
        [DataMember(Name = "op_tos_uri")]
        public string TosUri { get; set; }

        #endregion Properties

        #region Operations

        /// <summary>
        /// Parses a JSON string and returns an instance of this type/claim.
        /// </summary>
        /// <param name="json">JSON string.</param>
        /// <returns>A new instance of type or a populated instance.</returns>
        /// <exception cref="InvalidDataContractException">An error occurred during deserialization.</exception>
        /// <exception cref="SerializationException">An error occurred during deserialization - probably could not
        ///     deserialize the JSON.</exception>
        public static OidcDiscovery FromJson(string json)
        {
            // Blank input gives null rather than an exception.
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            // The string is turned into UTF-8 bytes so the stream-based serializer can read it.
            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                // Simple dictionary format matches the settings used by the other JSON types in
                // this library.
                return
                    (OidcDiscovery)
                        new DataContractJsonSerializer(typeof(OidcDiscovery),
                                new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true })
                            .ReadObject(memoryStream);
            }
        }

        /// <summary>
        /// Parses a JSON stream and returns an instance of this type/claim.
        /// </summary>
        /// <param name="jsonStream">A readable JSON stream.</param>
        /// <returns>A new instance of this type or a populated instance.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="jsonStream"/> was <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="jsonStream"/> was not readable.</exception>
        /// <exception cref="InvalidDataContractException">An error occurred during deserialization.</exception>
        /// <exception cref="SerializationException">An error occurred during deserialization - probably could not
        ///     deserialize the JSON.</exception>
        public static OidcDiscovery FromJson(Stream jsonStream)
        {
            // A null stream is an argument error here, unlike the string overload, which returns
            // null for blank input.
            if (jsonStream == null)
            {
                throw new ArgumentNullException(nameof(jsonStream));
            }
            // An unreadable stream is rejected before the serializer tries to read it.
            if (!jsonStream.CanRead)
            {
                throw new ArgumentOutOfRangeException(nameof(jsonStream));
            }

            // The stream is not disposed here; the caller owns it.
            return
                (OidcDiscovery)
                    new DataContractJsonSerializer(typeof(OidcDiscovery),
                            new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true })
                        .ReadObject(jsonStream);
        }

        /// <summary>
        /// Creates an instance of this type by fetching the discovery endpoint.
        /// </summary>
        /// <param name="discoveryEndpoint">The discovery endpoint to use.</param>
        /// <returns>Either a populated discovery document or <c>null</c> if the request was not successful.</returns>
        public static OidcDiscovery FromEndpoint(string discoveryEndpoint)
        {
            // Only headers are awaited first, so the body is read as a stream below rather than
            // buffered ahead of time.
            using (
                var response =
                    AsyncHelper.RunSync(() => HttpClient.GetAsync(discoveryEndpoint, HttpCompletionOption.ResponseHeadersRead))
                )
            {
                // A non-success status returns null instead of throwing, so the manager's
                // constructor must cope with a null document.
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }

                // The content stream is disposed before the response, which is the order the
                // nested using blocks give.
                using (var stream = AsyncHelper.RunSync(() => response.Content.ReadAsStreamAsync()))
                {
                    // A malformed body makes the serializer throw, and the exception is passed up
                    // to the caller.
                    return FromJson(stream);
                }
            }
        }

        #endregion Operations
    }
}
