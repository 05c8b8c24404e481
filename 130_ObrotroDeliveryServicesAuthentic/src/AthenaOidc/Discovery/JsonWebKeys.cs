/*
 * Bridges JSON Web Key Sets and X509 certificates for token verification. FromEndpoint resolves an
 * IJwksClientAsync from the service locator to download a key set, and FromJson deserializes one.
 * The extension methods then pick the key that matches a JWT header by kid or x5t and rebuild its
 * certificate chain or RSA public key. In the other direction, ToJwks and ToPublicJwk turn
 * certificates into a publishable key set whose key id equals the encoded certificate thumbprint,
 * so a header carrying that id is matched by the kid branch of FindCertificateChainForJwt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Interfaces;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ServiceLocator;
using JsonWebKey = Obrotro.DeliveryServices.Authentication.OpenIDConnect.Discovery.JsonWebKey;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Discovery
{
    #region Athena Oidc Public Key Extensions

    /// <summary>
    /// Extension methods over JsonWebKey and JsonWebKeys for key lookup and certificate conversion.
    /// </summary>
    public static class JsonWebKeyExtensions
    {
        /// <summary>
        /// Returns an X509 certificate chain from the Certificate Chain in a Json Web Key.
        /// </summary>
        public static List<X509Certificate2> GetCertificateChain(this JsonWebKey jwk)
        {
            // A null chain and an empty chain give the same null result, so callers cannot tell
            // them apart.
            if (jwk.CertificateChain == null || jwk.CertificateChain.Count == 0)
            {
                return null;
            }

            // Each entry is decoded as standard base64 certificate data, keeping the key's chain
            // order; chain[0] is the certificate the thumbprint search compares. An entry that is
            // not valid base64 makes Convert.FromBase64String throw FormatException.
            return jwk.CertificateChain.Select(cert => new X509Certificate2(System.Convert.FromBase64String(cert))).ToList();
        }

        /// <summary>
        /// Returns the public key for the Json Web Key
        /// </summary>
        public static RSACryptoServiceProvider GetPublicKey(this JsonWebKey jwk)
        {
            // Both modulus and exponent are required; if either is missing the result is null
            // rather than a partial key.
            if (jwk.RsaModulus == null || jwk.RsaPublicExponent == null)
            {
                return null;
            }
            // Only public parameters are imported, so the provider can verify signatures but not
            // create them. The caller owns the returned provider and must dispose it.
            var rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(new RSAParameters
            {
                Modulus = jwk.RsaModulus.FromWebsafeBase64(),
                Exponent = jwk.RsaPublicExponent.FromWebsafeBase64()
            });
            return rsa;
        }

        #region Key Discovery

        /// <summary>
        /// Find the key that was used to sign a jwt.
        /// The JWT is defined: http://openid.net/specs/openid-connect-discovery-1_0.html#rfc.section.5.2
        /// </summary>
        public static List<X509Certificate2> FindCertificateChainForJwt(this JsonWebKeys webKeys, JwtHeader jwtHeader)
        {
            // Only Rs256 currently supported
            if (jwtHeader == null || !jwtHeader.IsAlgorithmRs256 || webKeys.Keys == null || webKeys.Keys.Count == 0)
            {
                // The same message covers a missing header, any algorithm other than RS256, and an
                // empty or missing key list.
                CloudFormsTracer.Tracer.WriteVerbose("[AthenaOidcManager.FindCertificateChainForJwt] There are no keys specified.");
                return null;
            }

            // try to find public key based on kid claim
            if (!String.IsNullOrWhiteSpace(jwtHeader.KeyId))
            {
                // string.Equals compares ordinally here, so kid matching is case-sensitive.
                // Non-RSA keys and keys without an id are skipped, and if ids repeat the first
                // match wins.
                var jwk = webKeys.Keys.FirstOrDefault(k => k.IsRsaKey && !String.IsNullOrWhiteSpace(k.KeyId) && jwtHeader.KeyId.Equals(k.KeyId));
                // The error is written only when error tracing is switched on.
                if (CloudFormsTracer.Tracer.TraceError && jwk == null)
                {
                    CloudFormsTracer.Tracer.WriteError("[AthenaOidcManager.FindCertificateChainForJwt] A key identifier was specified: {0} but an associated key was not found.", jwtHeader.KeyId);
                }
                // A kid takes precedence: once a kid is present, a miss returns null with no
                // fallback to x5t. A matching key that has no certificate chain also yields null.
                return jwk == null ? null : jwk.GetCertificateChain();
            }

            // try to find public key based on x5t claim
            if (!String.IsNullOrWhiteSpace(jwtHeader.PublicCertificateThumbprint))
            {
                // Each RSA key's chain is built in turn, and the first chain whose leading
                // certificate's Thumbprint equals the header x5t is returned.
                // X509Certificate2.Thumbprint is a hex string and the comparison is ordinal, so
                // x5t must be in that exact form to match.
                return webKeys.Keys.Where(jwtKey => jwtKey.IsRsaKey)
                    .Select(jwtKey => jwtKey.GetCertificateChain())
                    .FirstOrDefault(chain => chain != null && chain.Count > 0
                        && chain[0] != null && chain[0].Thumbprint != null
                        && chain[0].Thumbprint.Equals(jwtHeader.PublicCertificateThumbprint));
            }

            // Reached only when the header carries neither a kid nor an x5t.
            CloudFormsTracer.Tracer.WriteError("[AthenaOidcManager.FindCertificateChainForJwt] Neither a key identifier nor a certificate thumbprint were specified.");
            return null;
        }

        #endregion

        #region X509 Certificate Conversion

        /// <summary>
        /// Converts a collection of X509 certificates into a Json Web Key Set
        /// </summary>
        public static JsonWebKeys ToJwks(this IEnumerable<X509Certificate2> certificates)
        {
            // One key is produced per certificate, in input order. A certificate without an RSA
            // key makes ToPublicJwk throw, which aborts the whole conversion.
            return new JsonWebKeys
            {
                Keys = certificates.Select(certificate => certificate.ToPublicJwk()).ToList()
            };
        }

        /// <summary>
        /// Converts an X509 certificate to a public Json Web Key format
        /// </summary>
        public static JsonWebKey ToPublicJwk(this X509Certificate2 certificate)
        {
            // Only RSA certificates are accepted; any other key type throws
            // ArgumentOutOfRangeException.
            var rsa = certificate.PublicKey.Key as RSACryptoServiceProvider;
            if (rsa == null)
            {
                throw new ArgumentOutOfRangeException("certificate");
            }
            // Passing false exports only the modulus and exponent, never private parameters.
            var parameters = rsa.ExportParameters(false);
            // The hex thumbprint is converted to bytes and then to web-safe base64. That one
            // string fills both kid and x5t, so FindCertificateChainForJwt finds the key through
            // its kid branch.
            var thumbprint = certificate.Thumbprint.FromHex().ToWebsafeBase64(true);
            // The certificate is exported as X509ContentType.Cert, without any private key, and
            // stored as the only chain entry, which GetCertificateChain decodes back into a
            // one-certificate list.
            return new JsonWebKey
            {
                KeyType = "RSA",
                KeyId = thumbprint,
                CertificateThumbprint = thumbprint,
                PublicKeyUse = "sig",
                RsaModulus = parameters.Modulus.ToWebsafeBase64(true),
                RsaPublicExponent = parameters.Exponent.ToWebsafeBase64(true),
                CertificateChain = new List<string>
                {
                    certificate.Export(X509ContentType.Cert).ToBase64()
                }
            };
        }

        #endregion

    }

    #endregion

    #region JsonWebKeys

    /// <summary>
    /// Defines the json web keys
    /// </summary>
    [DataContract]
    public class JsonWebKeys
    {
        /// <summary>
        /// Returns the json web keys
        /// </summary>
        [DataMember(Name = "keys")]
        public List<JsonWebKey> Keys { get; set; }

        /// <summary>
        /// Deserialize a JSON stream into a <see cref="JsonWebKeys"/>.
        /// </summary>
        public static JsonWebKeys FromJson(string json)
        {
            // Blank input returns null instead of being passed to the serializer.
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            // The string is encoded to UTF-8 bytes because the serializer reads only from a
            // stream.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                // UseSimpleDictionaryFormat reads any dictionary-typed members from plain JSON
                // objects. A new serializer is created on every call.
                var serializer = new DataContractJsonSerializer(typeof(JsonWebKeys), new DataContractJsonSerializerSettings
                {
                    UseSimpleDictionaryFormat = true
                });
                // Malformed JSON throws from ReadObject; the as-cast only guards against a result
                // of another type.
                var jwks = serializer.ReadObject(stream) as JsonWebKeys;
                return jwks;
            }
        }

        /// <summary>
        /// Deserialize a JSON stream into a <see cref="JsonWebKeys"/>.
        /// </summary>
        public static JsonWebKeys FromJson(Stream jsonStream)
        {
            // Unlike the string overload, which returns null for blank input, a null stream
            // throws.
            if (jsonStream == null)
            {
                throw new ArgumentNullException("jsonStream");
            }
            // An unreadable stream is rejected before the serializer touches it.
            if (!jsonStream.CanRead)
            {
                throw new ArgumentOutOfRangeException("jsonStream");
            }

            var serializer = new DataContractJsonSerializer(typeof(JsonWebKeys), new DataContractJsonSerializerSettings
            {
                UseSimpleDictionaryFormat = true
            });
            // The caller keeps ownership of jsonStream, which is not disposed here.
            var jwks = serializer.ReadObject(jsonStream) as JsonWebKeys;
            return jwks;
        }
        #region Json Web Keys Client

        /// <summary>
        /// Retrieves a jwt webkeys document from an endpoint and deserializes it.
        /// </summary>
        public static async Task<JsonWebKeys> FromEndpoint(string webKeysEndpoint)
        {
            // call the endpoint to deserialize the Json Web Keys
            var client = ServiceLocation.GetInstanceOrDefault<IJwksClientAsync>();
            // Without a registered IJwksClientAsync this traces and returns null instead of
            // throwing. Callers must therefore handle null both from this path and from GetJwks
            // failures.
            if (client != null)
            {
                var jwks = await client.GetJwks(webKeysEndpoint).ConfigureAwait(false);
                return jwks;
            }
            CloudFormsTracer.Tracer.WriteError("[JsonWebKeys.FromEndpoint] Unable to locate a Json Web Keys client in the Service locator.");
            return null;
        }
        #endregion

    }

    #endregion
}
