using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Authentication.OpenIDConnect.Tokens;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.DeliveryServices.Authentication.OpenIDConnect.Discovery
{
    /// <summary>
    ///     A collection of <see cref="JsonWebKey"/> extensions.
    /// </summary>
    public static class JsonWebKeyExtensions
    {
        /// <summary>
        ///     Gets the certificate chain of the given <see cref="JsonWebKey"/>.
        /// </summary>
        /// <param name="jwk">JSON web key.</param>
        /// <returns>The certificate chain.</returns>
        public static List<X509Certificate2> GetCertificateChain(this JsonWebKey jwk)
        {
            // A null or empty chain yields null rather than an empty list, so callers must test
            // for null before indexing.
            if (jwk.CertificateChain == null || jwk.CertificateChain.Count == 0)
            {
                return null;
            }

            // Each entry is decoded as standard Base64 DER, keeping the published order, so the
            // leaf certificate is at index 0 when the publisher lists it first.
            return
                jwk.CertificateChain.Select(cert => new X509Certificate2(System.Convert.FromBase64String(cert))).ToList();
        }

        /// <summary>
        ///     Gets the RSA public key for a given <see cref="JsonWebKey"/>.
        /// </summary>
        /// <param name="jwk">JSON web key.</param>
        /// <returns>RSA public key for a given JSON web key.</returns>
        public static RSACryptoServiceProvider GetPublicKey(this JsonWebKey jwk)
        {
            // Both RSA components are required; a key without them, such as a non-RSA key, yields
            // null instead of throwing.
            if (jwk.RsaModulus == null || jwk.RsaPublicExponent == null)
            {
                return null;
            }

            // The caller owns the returned provider and should dispose it.
            var rsa = new RSACryptoServiceProvider();
            // Modulus and exponent arrive as web-safe Base64 and are decoded to raw big-endian
            // bytes before import; only public parameters are set, so the key can verify but not
            // sign.
            rsa.ImportParameters(new RSAParameters
                                 {
                                     Modulus = jwk.RsaModulus.FromWebsafeBase64(),
                                     Exponent = jwk.RsaPublicExponent.FromWebsafeBase64()
                                 });

            return rsa;
        }

        /// <summary>
        ///     Finds JWK matching the JWT header.
        ///     1. If the header contains 'kid' then the exact JWK is searched.
        ///     2. If the header does not contain 'kid' then a JWK with RSA key having certificate with a matching thumbprint
        ///     is searched.
        ///     3. If neither 'kid' nor certificate thumbprint is present then null is returned.
        /// </summary>
        /// <param name="webKeys">JWK(s) to search over.</param>
        /// <param name="jwtHeader">Header from a JWT that was signed with a token, and that token was signed with a certificate.</param>
        /// <returns>SSL certificate(s) contained in the JWK.</returns>
        public static List<X509Certificate2> FindCertificateChainForJwt(this JsonWebKeys webKeys, JwtHeader jwtHeader)
        {
            // Only RS256 headers are matched; any other algorithm, a null header or an empty key
            // set yields null rather than an error.
            if (jwtHeader == null || !jwtHeader.IsAlgorithmRs256 || webKeys.Keys == null || webKeys.Keys.Count == 0)
            {
                return null;
            }

            // 1. If the header contains 'kid' then the exact JWK is searched.
            if (!string.IsNullOrWhiteSpace(jwtHeader.KeyId))
            {
                // The key id comparison is ordinal and case-sensitive, and keys with a blank id
                // are never matched even if the header carries one.
                JsonWebKey jwk =
                    webKeys.Keys.FirstOrDefault(
                        k => k.IsRsaKey && !string.IsNullOrWhiteSpace(k.KeyId) && jwtHeader.KeyId.Equals(k.KeyId));
                // A header with a key id that matches no key yields null, without falling back to
                // the thumbprint search.
                if (jwk == null)
                {
                    return null;
                }
                
                // The matched key may still have no certificates, in which case this yields null.
                return jwk.GetCertificateChain();
            }

            // 2. If the header does not contain 'kid' then a JWK with RSA key having 
            // certificate with a matching thumbprint is searched.
            // We have the thumbprint of the public certificate, but the certificate in question could be part of a certificate chain. 
            // For example, we have the thumbprint of Foo.com's public certificate, but Foo.com might be using a certificate issued by Bar.com.
            // In that case, the certificate chain would be Foo.com -> Bar.com, and the JWT header would contain the thumbprint for Foo.com.
            if (!string.IsNullOrWhiteSpace(jwtHeader.PublicCertificateThumbprint))
            {
                // Only the first certificate of each chain is compared, using a case-sensitive
                // string match against the thumbprint exactly as the header carries it; every RSA
                // key's chain is decoded until one matches.
                return
                    webKeys.Keys.Where(jwtKey => jwtKey.IsRsaKey)
                           .Select(jwtKey => jwtKey.GetCertificateChain())
                           .FirstOrDefault(
                               chain =>
                               chain != null && chain.Count > 0 &&
                               chain[0].Thumbprint.Equals(jwtHeader.PublicCertificateThumbprint));
            }

            // 3. If neither 'kid' nor certificate thumbprint is present then null is returned.
            return null;
        }

        /// <summary>
        /// Constructs a public JSON web key from a certificate.
        /// </summary>
        /// <param name="certificate">Certificate.</param>
        /// <returns>JSON web key.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">Bad certificate.</exception>
        public static JsonWebKey ToPublicJwk(this X509Certificate2 certificate)
        {
            // Only RSA public keys are accepted; any other key type throws.
            var provider = certificate.PublicKey.Key as RSACryptoServiceProvider;
            if (provider == null)
            {
                throw new System.ArgumentOutOfRangeException("certificate");
            }

            // Passing false exports only the public parameters, so no private key material reaches
            // the published key.
            RSAParameters certParams = provider.ExportParameters(false);
            // The hex thumbprint is converted to bytes and then to web-safe Base64, and the same
            // value serves as both key id and thumbprint, so a key id lookup finds this key.
            string jwkId = certificate.Thumbprint.FromHex().ToWebsafeBase64(true);
            // The chain holds only this certificate, not its issuers.
            return new JsonWebKey
                   {
                       KeyType = "RSA",
                       KeyId = jwkId,
                       CertificateThumbprint = jwkId,
                       PublicKeyUse = "sig",
                       RsaModulus = certParams.Modulus.ToWebsafeBase64(true),
                       RsaPublicExponent = certParams.Exponent.ToWebsafeBase64(true),
                       CertificateChain = new List<string>
                                          {
                                              certificate.Export(X509ContentType.Cert).ToBase64()
                                          }
                   };
        }

        /// <summary>
        /// Converts certificates to a JWKS.
        /// </summary>
        /// <param name="certificates">Certificates.</param>
        /// <returns>JWKS.</returns>
        public static JsonWebKeys ToJwks(this IEnumerable<X509Certificate2> certificates)
        {
            // One certificate without an RSA key makes the whole conversion throw.
            return new JsonWebKeys
                   {
                       Keys = certificates.Select(certificate => certificate.ToPublicJwk()).ToList()
                   };
        }
    }
}
