using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Interfaces;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Discovery
{
    #region IDPDiscovery

    /// <summary>
    /// Defines the IDP discovery model.
    /// </summary>
    [DataContract]
    public class AthenaOidcDiscovery
    {
        /// <summary>
        /// The default require request uri.
        /// </summary>
        public const bool DefaultRequireRequestUriRegistration = true;

        /// <summary>
        /// Returns the issuer identifier for the associated token server.
        /// </summary>
        [DataMember(Name = "issuer")]
        public string Issuer { get; set; }

        /// <summary>
        /// Returns the endpoint to begin authentication.
        /// </summary>
        [DataMember(Name = "authorization_endpoint")]
        public string AuthorizationEndpoint { get; set; }

        /// <summary>
        /// Returns the token endpoint.
        /// </summary>
        [DataMember(Name = "token_endpoint")]
        public string TokenEndpoint { get; set; }

        /// <summary>
        /// Returns the user info endpoint.
        /// </summary>
        [DataMember(Name = "userinfo_endpoint")]
        public string UserInfoEndpoint { get; set; }

        /// <summary>
        /// Returns the key set endpoint.
        /// </summary>
        [DataMember(Name = "jwks_uri")]
        public string KeySetEndpoint { get; set; }

        /// <summary>
        /// Returns the registration endpoint.
        /// </summary>
        [DataMember(Name = "registration_endpoint")]
        public string RegistrationEndpoint { get; set; }

        /// <summary>
        /// Returns the set of scopes that are supported.
        /// </summary>
        [DataMember(Name = "scopes_supported")]
        public List<string> ScopesSupported { get; set; }

        #region OPTIONAL OIDC Discovery properties

        /// <summary>
        /// Returns the list of supported response types.
        /// </summary>
        [DataMember(Name = "response_types_supported")]
        public List<string> ResponseTypesSupported { get; set; }

        /// <summary>
        /// Returns supported response modes.
        /// </summary>
        [DataMember(Name = "response_modes_supported")]
        public List<string> ResponseModesSupported { get; set; }

        /// <summary>
        /// Returns supported grant types.
        /// </summary>
        [DataMember(Name = "grant_types_supported")]
        public List<string> GrantTypesSupported { get; set; }

        /// <summary>
        /// Returns supported authentication contexts.
        /// </summary>
        [DataMember(Name = "acr_values_supported")]
        public string AuthenticationContextsSupported { get; set; }

        /// <summary>
        /// Returns supported subject identifier types.
        /// </summary>
        [DataMember(Name = "subject_types_supported")]
        public List<string> SubjectTypeSupported { get; set; }

        /// <summary>
        /// Returns supported JWS signing algorithms for ID tokens to encode claims in a JWT.
        /// </summary>
        [DataMember(Name = "id_token_signing_alg_values_supported")]
        public List<string> IdTokenSigningAlgorithmsSupported { get; set; }

        /// <summary>
        /// Returns supported JWS encryption algorithms for ID tokens to encode claims in a JWT.
        /// </summary>
        [DataMember(Name = "id_token_encryption_alg_values_supported")]
        public List<string> IdTokenEncryptionAlgorithmsSupported { get; set; }

        /// <summary>
        /// Returns supported JWE encryption algorithms for ID tokens to encode claims in a JWT.
        /// </summary>
        [DataMember(Name = "id_token_encryption_enc_values_supported")]
        public List<string> IdTokenEncryptionEncSupported { get; set; }

        /// <summary>
        /// Returns supported JWS signature algorithms for the UserInfo endpoint to encode claims in a JWT.
        /// </summary>
        [DataMember(Name = "userinfo_signing_alg_values_supported")]
        public List<string> UserInfoSigningAlgorithmsSupported { get; set; }

        /// <summary>
        /// Returns supported JWE algorithms for the UserInfo endpoint to encode claims in a JWT.
        /// </summary>
        [DataMember(Name = "userinfo_encryption_alg_values_supported")]
        public List<string> UserInfoEncryptionAlgorithmsSupported { get; set; }

        /// <summary>
        /// Returns supported JWS signing algorithms for Request Objects, which contain Request parameter values as JWS see claims.
        /// </summary>
        [DataMember(Name = "request_object_signing_alg_values_supported")]
        public List<string> RequestObjectSigningAlgorithmsSupported { get; set; }

        /// <summary>
        /// Returns supported JWE encryption algorithms for Request Objects.
        /// </summary>
        [DataMember(Name = "request_object_encryption_alg_values_supported")]
        public List<string> RequestObjectEncryptionAlgorithmsSupported { get; set; }

        /// <summary>
        /// Returns supported JWE encryption algorithms for Request Objects.
        /// </summary>
        [DataMember(Name = "request_object_encryption_enc_values_supported")]
        public List<string> RequestObjectEncryptionEncSupported { get; set; }

        /// <summary>
        /// Returns supported client authentication methods for the token endpoint
        /// </summary>
        [DataMember(Name = "token_endpoint_auth_methods_supported")]
        public List<string> TokenEndpointAuthenticationMethodsSupported { get; set; }

        /// <summary>
        /// Returns supported display values that can be used by Clients.
        /// </summary>
        [DataMember(Name = "display_values_supported")]
        public List<string> DisplayValuesSupported { get; set; }

        /// <summary>
        /// Returns supported claim types.
        /// </summary>
        [DataMember(Name = "claim_types_supported")]
        public List<string> ClaimTypesSupported { get; set; }

        /// <summary>
        /// Returns supported claims that the provider MAY be able to supply values for.
        /// </summary>
        [DataMember(Name = "claims_supported")]
        public List<string> ClaimsSupported { get; set; }

        /// <summary>
        /// URI of a page that contains human-readable information to be used by the client
        /// </summary>
        [DataMember(Name = "service_documentation")]
        public string ServiceDocumentation { get; set; }

        /// <summary>
        /// Supported BCP47 language tags for supported Claim Values
        /// </summary>
        [DataMember(Name = "claims_locales_supported")]
        public List<string> ClaimLocalesSupported { get; set; }

        /// <summary>
        /// Supported BCP47 language tags for supported User Interface Values
        /// </summary>
        [DataMember(Name = "ui_locales_supported")]
        public List<string> UserInterfaceLocalesSupported { get; set; }

        /// <summary>
        /// Boolean value indicating support of the <code>claims</code> request parameter
        /// </summary>
        [DataMember(Name = "claims_parameter_supported")]
        public bool IsClaimsParameterSupported { get; set; }

        /// <summary>
        /// Boolean value indicating support of the <code>request</code> request parameter
        /// </summary>
        [DataMember(Name = "request_parameter_supported")]
        public bool IsRequestParameterSupported { get; set; }

        /// <summary>
        /// Boolean value indicating support of the <code>request_uri</code> request parameter
        /// </summary>
        [DataMember(Name = "request_uri_parameter_supported")]
        public bool IsRequestUriParameterSupported { get; set; }

        /// <summary>
        /// Boolean value indicating URIs used in the <code>request_uri</code> request parameter must be pre-registered
        /// </summary>
        [DataMember(Name = "require_request_uri_registration")]
        public bool? RequireRequestUriRegistration { get; set; }

        /// <summary>
        /// Service provider policy document.
        /// </summary>
        [DataMember(Name = "op_policy_uri")]
        public string PolicyUri { get; set; }

        /// <summary>
        /// Service provider terms of service.
        /// </summary>
        [DataMember(Name = "op_tos_uri")]
        public string TosUri { get; set; }

        #endregion

        #region Deserialization

        /// <summary>
        /// Deserialize a JSON stream into a <see cref="AthenaOidcDiscovery"/>.
        /// </summary>
        public static AthenaOidcDiscovery FromJson(string json)
        {
            // Blank input gives null. JSON members with no matching property are ignored. Missing
            // members keep their defaults: the bool flags become false and
            // RequireRequestUriRegistration stays null.
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            // The JSON is encoded as UTF-8 bytes because DataContractJsonSerializer reads from a
            // stream, not from a string.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                // These serializer settings are the same as in the stream overload, so both entry
                // points parse a document identically.
                var serializer = new DataContractJsonSerializer(typeof(AthenaOidcDiscovery), new DataContractJsonSerializerSettings
                {
                    UseSimpleDictionaryFormat = true
                });
                // A JSON body of literal null also comes back as null here.
                var discovery = serializer.ReadObject(stream) as AthenaOidcDiscovery;
                return discovery;
            }
        }

        /// <summary>
        /// Deserialize a JSON stream into a <see cref="AthenaOidcDiscovery"/>.
        /// </summary>
        public static AthenaOidcDiscovery FromJson(Stream jsonStream)
        {
            // Unlike the string overload, a null or unreadable stream throws here instead of
            // returning null.
            if (jsonStream == null)
            {
                throw new ArgumentNullException("jsonStream");
            }
            if (!jsonStream.CanRead)
            {
                throw new ArgumentOutOfRangeException("jsonStream");
            }

            // The stream is read but not disposed; the caller keeps ownership of it.
            var serializer = new DataContractJsonSerializer(typeof(AthenaOidcDiscovery), new DataContractJsonSerializerSettings
            {
                UseSimpleDictionaryFormat = true
            });
            var discovery = serializer.ReadObject(jsonStream) as AthenaOidcDiscovery;
            return discovery;
        }
        #endregion

        #region Production of discovery documents

        /// <summary>
        /// Retrieves a discovery document from an endpoint and deserializes it.
        /// </summary>
        public static async Task<AthenaOidcDiscovery> FromEndpoint(string discoveryEndpoint)
        {
            // call the endpoint to deserialize the discovery document.
            var client = ServiceLocation.GetInstanceOrDefault<IAthenaDiscoveryClientAsync>();
            // A missing discovery client gives null, just as a failed fetch does. Only the trace
            // distinguishes the two.
            if (client == null)
            {
                CloudFormsTracer.Tracer.WriteError("[AthenaOidcDiscovery.FromEndpoint] Unable to locate a Discovery client in the Service locator.");
                return null;
            }

            // The client itself returns null on a non-success HTTP status, so a null result here
            // can come from either cause.
            var discovery = await client.GetDiscoveryDocument(discoveryEndpoint).ConfigureAwait(false);
            return discovery;
        }

        #endregion

    }

    #endregion


    #region Jwt Header

    /// <summary>
    /// Defines a Json Web Token Header
    /// </summary>
    [DataContract]
    public class JwtHeader
    {
        /// <summary>
        /// The HMAC SHA 256 algorithm
        /// </summary>
        public const string HmacSha256Algorithm = "HS256";

        /// <summary>
        /// The RSA SHA 256 algorithm
        /// </summary>
        public const string RsaAlgorithm = "RS256";

        /// <summary>
        /// The none algorithm
        /// </summary>
        public const string NoneAlgorithm = "none";

        /// <summary>
        /// Returns if the algorithm is HSA256
        /// </summary>
        public bool IsAlgorithmHs256
        {
            // Ordinal comparison is case-sensitive, so "hs256" does not match. A null Algorithm
            // makes all three checks false.
            get { return HmacSha256Algorithm.Equals(Algorithm, StringComparison.Ordinal); }
        }

        /// <summary>
        /// Returns if the algorithm is RS256
        /// </summary>
        public bool IsAlgorithmRs256
        {
            // Only this algorithm is accepted by FindCertificateChainForJwt. Any other value,
            // including a null one, gets no key.
            get { return RsaAlgorithm.Equals(Algorithm, StringComparison.Ordinal); }
        }

        /// <summary>
        /// Returns True if the algorithm is "none"; False otherwise.
        /// </summary>
        public bool IsAlgorithmNone
        {
            // "none" means an unsigned token. This check lets callers recognize it explicitly.
            get { return NoneAlgorithm.Equals(Algorithm, StringComparison.Ordinal); }
        }

        /// <summary>
        /// Returns the type of token.
        /// </summary>
        [DataMember(Name = "typ")]
        public string TokenType { get; set; }

        /// <summary>
        /// Returns the hash algorithm
        /// </summary>
        [DataMember(Name = "alg")]
        public string Algorithm { get; set; }

        /// <summary>
        /// Returns the url to the json hashing key.
        /// </summary>
        [DataMember(Name = "jku")]
        public string KeyUrl { get; set; }

        /// <summary>
        /// Returns the key ID which should be used to find the signing key.
        /// </summary>
        [DataMember(Name = "kid")]
        public string KeyId { get; set; }

        /// <summary>
        /// Returns the URL to the X509 public certificate used for endorsement of the token.
        /// </summary>
        [DataMember(Name = "x5u")]
        public string PublicCertificateUrl { get; set; }

        /// <summary>
        /// Returns the SHA1 thumbprint of the X509 public certificate used for endorsement of the token.
        /// </summary>
        [DataMember(Name = "x5t")]
        public string PublicCertificateThumbprint { get; set; }

        /// <summary>
        /// Deserialize a JSON stream into a <see cref="JwtHeader"/>.
        /// </summary>
        public static JwtHeader FromJson(string json)
        {
            // Blank input gives null. Malformed JSON still throws SerializationException from
            // ReadObject.
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            // The JSON is encoded as UTF-8 bytes because the serializer reads from a stream.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                // These serializer settings are the same as in the stream overload, so both entry
                // points parse a header identically.
                var serializer = new DataContractJsonSerializer(typeof(JwtHeader), new DataContractJsonSerializerSettings
                {
                    UseSimpleDictionaryFormat = true
                });
                var header = serializer.ReadObject(stream) as JwtHeader;
                return header;
            }
        }

        /// <summary>
        /// Deserialize a JSON stream into a <see cref="JwtHeader"/>.
        /// </summary>
        public static JwtHeader FromJson(Stream jsonStream)
        {
            // Unlike the string overload, a bad argument throws here. The stream is not disposed
            // and stays owned by the caller.
            if (jsonStream == null)
            {
                throw new ArgumentNullException("jsonStream");
            }
            if (!jsonStream.CanRead)
            {
                throw new ArgumentOutOfRangeException("jsonStream");
            }

            var serializer = new DataContractJsonSerializer(typeof(JwtHeader), new DataContractJsonSerializerSettings
            {
                UseSimpleDictionaryFormat = true
            });
            var header = serializer.ReadObject(jsonStream) as JwtHeader;
            return header;
        }
    }

    #endregion
}
