/*
 * Packs a string or byte payload into the five-part compact form shown in the summary, and unpacks
 * it again. ToJwe builds and encodes the protected header first, draws a new 256-bit AES key and
 * 96-bit IV, wraps the key with the certificate through AsymmetricCipher, and encrypts the payload
 * with AES-GCM using the encoded header as authenticated data. FromJwe splits the token, checks
 * the header against the decrypting certificate in VerifyJweProtectedHeader, unwraps the key,
 * decrypts, and inflates the result when the header says so. Audience and Issuer read the header
 * without any key.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
using static Obrotro.DeliveryServices.Security.Cryptography.Algorithms;
using Obrotro.DeliveryServices.Security.Tokens.Jwt.Helpers;
using Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt;

using Security.Cryptography;

namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwe
{
    /// <summary>
    /// JWE algorithm:
    /// xxxxxxxxxxxx.yyyyyyyyyyyy.zzzzzzzzzzzz.aaaaaaaaaaaa.bbbbbbbbbbbb
    /// 
    /// xxxxxxxxxxxx(jweProtectedHeader) = base64 url encoded:
    ///     { "alg":"RSA-OAEP", "enc":"A256GCM", "kid":"thumbprint of the encryption certificate", "x5t":"thumbprint of the encryption certificate", "zip":"DEF" }
    /// 
    /// yyyyyyyyyyyy(jweEncryptedKey) = base64 url encoded, encrypted random AES-256 key
    /// 
    /// zzzzzzzzzzzz(jweAesIV) = base64 url encoded, random AES IV
    /// 
    /// aaaaaaaaaaaa(jweEncryptedPayload) = base64 url encoded, encrypted payload
    /// 
    /// bbbbbbbbbbbb(jweAuthenticationToken) = base64 url encoded AES auth tag
    /// 
    /// </summary>
    public static class Jwe
    {
        /// <summary>
        /// UTF-8 without a byte order mark. ToJwe encodes uncompressed text with it and FromJwe
        /// decodes with it, so both sides must keep the same encoding.
        /// </summary>
        private static readonly Encoding Encoder = new UTF8Encoding(false);

        /// <summary>
        /// One static generator supplies both the AES key and the IV, drawn fresh on each ToJwe
        /// call.
        /// </summary>
        private static readonly RandomGenerator Random = new RandomGenerator();

        /// <summary>
        /// ToJwe
        /// </summary>
        /// <param name="toEncrypt">String to
        /// encrypt.</param>
        /// <param name="encryptionCertificate">Encryption certificate.</param>
        /// <param name="compress">Compress.</param>
        /// <param name="issuer">Issuer of the audience handler (optional).</param>
        /// <param name="audience">Audience of the audience handler (optional).</param>
        /// <returns>JWE.</returns>
        public static string ToJwe(this string toEncrypt, X509Certificate2 encryptionCertificate, bool compress,
            string issuer = null, string audience = null)
        {
            // With compress set, the text goes through CompressionUtilities.Compress and the byte
            // overload is told to put zip in the header; otherwise the UTF-8 bytes are encrypted
            // as they are and zip is left null.
            var jwe = compress
                ? CompressionUtilities.Compress(toEncrypt).ToJwe(encryptionCertificate, true, issuer, audience)
                : Encoder.GetBytes(toEncrypt).ToJwe(encryptionCertificate, false, issuer, audience);

            return jwe;
        }

        /// <summary>
        /// ToJwe
        /// </summary>
        /// <param name="issuer">Issuer of the audience handler (optional).</param>
        /// <param name="audience">Audience of the audience handler (optional).</param>
        public static string ToJwe(this byte[] plainText, X509Certificate2 encryptionCertificate, bool compress,
            string issuer = null, string audience = null)
        {
            if (encryptionCertificate == null)
            {
                throw new ArgumentNullException("encryptionCertificate");
            }

            // The same thumbprint fills both kid and x5t. VerifyJweProtectedHeader accepts a token
            // when x5t, or failing that kid, equals the decrypting certificate's thumbprint.
            var thumbprint = encryptionCertificate.ToJwtThumbprint();

            // The header is serialised and base64url encoded before anything is encrypted, because
            // that encoded text is the GCM authenticated data. A null Zip tells FromJwe the
            // payload is not compressed.
            var jweProtectedHeaderJson = new JweProtectedHeader
            {
                Algorithm = JwtConstants.AlgorithmRsaOeap,
                EnclosureAlgorithm = JwtConstants.AlgorithmAes256Gcm,
                KeyId = thumbprint,
                CertificateThumbprint = thumbprint,
                Zip = compress ? JweProtectedHeader.DeflateZipAlgorithm : null,
                Issuer = issuer,
                Audience = audience
            }.ToJson().ToWebsafeBase64(true);

            // 32 random bytes give the 256-bit key that A256GCM in the header calls for, and a new
            // key is drawn for every token.
            var randomAes256Key = Random.GetRandomBytes(32, false);

            var gcmIv = Random.GetRandomBytes(12, false);
            var encryptedAesKey = Cryptography.Algorithms.AsymmetricCipher.Encrypt(randomAes256Key, encryptionCertificate).ToWebsafeBase64(true);

            // These are the ASCII bytes of the base64url header string. FromJwe rebuilds the same
            // bytes from the raw first segment, so the header cannot be altered without the GCM
            // tag no longer matching.
            var authenticatedHeaderData = Encoding.ASCII.GetBytes(jweProtectedHeaderJson);

            byte[] cipherText;
            byte[] authTag;
            using (
                var authenticatedAes = new AuthenticatedAesCng
                {
                    CngMode = CngChainingMode.Gcm,
                    Key = randomAes256Key,
                    IV = gcmIv,
                    AuthenticatedData = authenticatedHeaderData
                })
            {
                using (var ms = new System.IO.MemoryStream())
                {
                    using (var authenticatedEncryptor = authenticatedAes.CreateAuthenticatedEncryptor())
                    {
                        using (var cs = new CryptoStream(ms, authenticatedEncryptor, CryptoStreamMode.Write))
                        {
                            cs.Write(plainText, 0, plainText.Length);
                            // The tag is only available once the final block is flushed, so GetTag
                            // and ToArray must come after FlushFinalBlock.
                            cs.FlushFinalBlock();

                            authTag = authenticatedEncryptor.GetTag();
                            cipherText = ms.ToArray();
                        }
                    }
                }
            }

            // Segments are joined in the order header, wrapped key, IV, ciphertext, tag, which is
            // the order FromJwe reads as bits[0] to bits[4].
            return jweProtectedHeaderJson + "." + encryptedAesKey + "." + gcmIv.ToWebsafeBase64(true)
                + "." + cipherText.ToWebsafeBase64(true) + "." + authTag.ToWebsafeBase64(true);
        }

        /// <summary>
        /// Return the audience from the protected header.
        /// </summary>
        /// <param name="jwe">The Json Web Encryption to inspect.</param>
        /// <returns>The Audience or null if not set.</returns>
        public static string Audience(this string jwe)
        {
            // The header is only base64url encoded, so it is read here with no certificate, no
            // decryption and no checks. Anything other than exactly five dot-separated parts, such
            // as "a.b.c.d", throws ArgumentOutOfRangeException.
            var bits = jwe.Split('.');
            if (bits.Length != 5)
            {
                throw new ArgumentOutOfRangeException("jwe");
            }

            var headerJson = bits[0].StringFromWebsafeBase64();
            var protectedHeader = JweProtectedHeader.FromJson(headerJson);
            // FromJson returns null for a blank header, and the null-conditional turns that into a
            // null result rather than an exception.
            return protectedHeader?.Audience;
        }

        /// <summary>
        /// Return the issuer from the protected header.
        /// </summary>
        /// <param name="jwe">The Json Web Encryption to inspect.</param>
        /// <returns>The Issuer or null if not set.</returns>
        public static string Issuer(this string jwe)
        {
            // Parses the same way as Audience: five parts are required, the header is read
            // unverified, and null is returned when it decodes to blank text.
            var bits = jwe.Split('.');
            if (bits.Length != 5)
            {
                throw new ArgumentOutOfRangeException("jwe");
            }

            var headerJson = bits[0].StringFromWebsafeBase64();
            var protectedHeader = JweProtectedHeader.FromJson(headerJson);
            return protectedHeader?.Issuer;
        }

        /// <summary>
        /// Decrypts a token made by ToJwe, using the certificate whose thumbprint the header names.
        /// Structural or header mismatches throw CryptographicException; an unknown zip value
        /// throws Exception.
        /// </summary>
        public static string FromJwe(this string jwe, X509Certificate2 decipherCertificate)
        {
            var bits = jwe.Split('.');

            // In JWE, we always expect a header, a AES key, an IV, the encrypted payload and the auth tag
            if (bits.Length != 5)
            {
                throw new CryptographicException();
            }

            string rawHeader = bits[0];
            // The header is validated before the key is unwrapped, so a token meant for another
            // certificate fails on the thumbprint check rather than inside the asymmetric
            // decryption.
            var protectedHeader = VerifyJweProtectedHeader(rawHeader, decipherCertificate);

            // The authenticated data must be the raw segment text exactly as received, matching
            // what ToJwe fed to GCM, not the decoded JSON.
            var authenticatedHeaderData = Encoding.ASCII.GetBytes(rawHeader);
            var encryptedKey = bits[1].FromWebsafeBase64();
            var aesKey = Cryptography.Algorithms.AsymmetricCipher.Decrypt(encryptedKey, decipherCertificate);
            var aesIv = bits[2].FromWebsafeBase64();
            var encryptedPayload = bits[3].FromWebsafeBase64();
            var authTag = bits[4].FromWebsafeBase64();

            // Setting Tag gives the GCM decryptor the value to compare against the tag it computes
            // over the ciphertext and header.
            using (
                var authenticatedAes = new AuthenticatedAesCng
                {
                    CngMode = CngChainingMode.Gcm,
                    Key = aesKey,
                    IV = aesIv,
                    AuthenticatedData = authenticatedHeaderData,
                    Tag = authTag
                })
            {
                using (var ms = new System.IO.MemoryStream())
                {
                    using (
                        var cs = new CryptoStream(ms, authenticatedAes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(encryptedPayload, 0, encryptedPayload.Length);
                        cs.FlushFinalBlock();

                        var plaintext = ms.ToArray();

                        // Unzip if required.
                        if (protectedHeader.Zip == null)
                        {
                            return Encoder.GetString(ms.ToArray());
                        }

                        // DEF is the only compression accepted. A header with zip "GZ", for
                        // example, would throw here even though decryption has already succeeded.
                        if (!JweProtectedHeader.DeflateZipAlgorithm.Equals(protectedHeader.Zip))
                        {
                            throw new Exception();
                        }

                        return CompressionUtilities.Decompress(plaintext);
                    }
                }
            }
        }

        /// <summary>
        /// Decodes a raw header segment, checks it against the decrypting certificate, and returns
        /// it so FromJwe can handle zip. Apart from the argument checks on the certificate, every
        /// failure is traced through JwtTracer and thrown as CryptographicException.
        /// </summary>
        private static JweProtectedHeader VerifyJweProtectedHeader(string protectedHeaderJson, X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            if (certificate.Thumbprint == null)
            {
                throw new ArgumentOutOfRangeException("certificate");
            }

            var protectedHeader = JweProtectedHeader.FromJson(protectedHeaderJson.StringFromWebsafeBase64());

            if (protectedHeader == null)
            {
                JwtTracer.Tracer.WriteError("[VerifyJweProtectedHeader] Unable to extract the protected header.");
                throw new CryptographicException();
            }

            // Both algorithm names are compared ordinally against the only pair ToJwe writes, so a
            // header with "rsa-oaep" in lower case is refused.
            if (!JwtConstants.AlgorithmRsaOeap.Equals(protectedHeader.Algorithm, StringComparison.Ordinal))
            {
                JwtTracer.Tracer.WriteError("[VerifyJweProtectedHeader] Only RSA with OEAP is supported.");
                throw new CryptographicException();
            }

            if (!JwtConstants.AlgorithmAes256Gcm.Equals(protectedHeader.EnclosureAlgorithm, StringComparison.Ordinal))
            {
                JwtTracer.Tracer.WriteError("[VerifyJweProtectedHeader] Only AES-256-GCM is supported as the enclosure encryption method.");
                throw new CryptographicException();
            }

            var localThumbprint = certificate.ToJwtThumbprint();

            // The header is matched on its certificate thumbprint, or on its key id when no thumbprint is present.
            var jweMatch = false;
            // x5t takes precedence: when present it must match, ignoring case, and kid is then not
            // consulted. For example, x5t "AB12" against a local thumbprint "ab12" passes, while
            // x5t "CD34" throws even if kid equals "ab12".
            if (!string.IsNullOrWhiteSpace(protectedHeader.CertificateThumbprint))
            {
                if (!localThumbprint.Equals(protectedHeader.CertificateThumbprint, StringComparison.OrdinalIgnoreCase))
                {
                    JwtTracer.Tracer.WriteError(
                        "[VerifyJweProtectedHeader] Certificate thumbprint " + protectedHeader.CertificateThumbprint +
                        " does not match expected: " + localThumbprint);
                    throw new CryptographicException();
                }
                jweMatch = true;
            }

            // kid is consulted only when x5t is missing or whitespace.
            if (!jweMatch && !string.IsNullOrWhiteSpace(protectedHeader.KeyId))
            {
                if (!localThumbprint.Equals(protectedHeader.KeyId, StringComparison.OrdinalIgnoreCase))
                {
                    JwtTracer.Tracer.WriteError("[VerifyJweProtectedHeader] KeyId " + protectedHeader.KeyId +
                                        " does not match expected: " + localThumbprint);
                    throw new CryptographicException();
                }
                jweMatch = true;
            }

            // This is reached only when both x5t and kid are empty, so a header that names no
            // certificate is rejected.
            if (!jweMatch)
            {
                JwtTracer.Tracer.WriteError("[VerifyJweProtectedHeader] The protected header could not be verified.");
                throw new CryptographicException();
            }

            return protectedHeader;
        }
    }
}
