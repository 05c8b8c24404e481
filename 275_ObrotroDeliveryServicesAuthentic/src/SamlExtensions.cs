using System;
using System.Collections.Generic;
using System.IdentityModel.Protocols.WSTrust;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Claims;
using System.ServiceModel.Security;
using System.Text;
using System.Xml;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration;
using Obrotro.DeliveryServices.Authentication.Saml20.Properties;

namespace Obrotro.DeliveryServices.Authentication.Saml20
{
    /// <summary>
    /// Defines a helper class for Saml to perform common tasks.
    /// </summary>
    public static class SamlExtensions
    {
        /// <summary>
        /// Default UPN Claim Type.
        /// </summary>
        private const string UpnClaimType = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/upn";

        /// <summary>
        /// Creates a SAML security token configuration from the SamlSettings using the
        /// IdentityProvider's signing certificates to validate the SAML Assertions from the IdP.
        /// </summary>
        /// <param name="samlSettings"></param>
        /// <returns></returns>
        /// <remarks>
        /// NB: AudienceUriMode.BearerKeyOnly is used because some IdPs do not
        /// set the audience restrictions correctly or at all.
        /// IssuerName is explicitly configured from the IdentityProvider certificates.
        /// SigningToken resolution is not required. The IdPs certificates are explicitly configured.
        /// EncryptionToken resolution is configured if the SP's encryption certificates are defined.
        /// </remarks>
        public static SecurityTokenHandlerConfiguration GetSecurityTokenHandlerConfiguration(this SamlSettings samlSettings)
        {
            ConfigurationBasedIssuerNameRegistry issuerNameRegistry = new ConfigurationBasedIssuerNameRegistry();

            if (samlSettings.IdentityProvider != null && samlSettings.IdentityProvider.SigningCertificates != null)
            {
                foreach (KeyValuePair<string, string> kp in samlSettings.IdentityProvider.SigningCertificates)
                {
                    issuerNameRegistry.AddTrustedIssuer(kp.Key, kp.Value);
                }
            }

            SecurityTokenHandlerConfiguration securityTokenHandler =
                new SecurityTokenHandlerConfiguration
                {
                    AudienceRestriction =
                        {
                            AudienceMode = AudienceUriMode.BearerKeyOnly
                        },
                    CertificateValidationMode = X509CertificateValidationMode.None,
                    RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.NoCheck,
                    CertificateValidator = X509CertificateValidator.None,
                    IssuerNameRegistry = issuerNameRegistry
                };

            if (samlSettings.ServiceProvider != null && samlSettings.ServiceProvider.EncryptionCertificates != null)
            {
                List<SecurityToken> list = samlSettings.ServiceProvider.EncryptionCertificates.Select(certificate => new X509SecurityToken(certificate)).Cast<SecurityToken>().ToList();
                securityTokenHandler.ServiceTokenResolver = SecurityTokenResolver.CreateDefaultSecurityTokenResolver(list.AsReadOnly(), false);
            }

            if (samlSettings.ServiceProvider != null)
            {
                securityTokenHandler.AudienceRestriction.AllowedAudienceUris.Add(samlSettings.ServiceProvider.Uri);
            }

            return securityTokenHandler;
        }

        /// <summary>
        /// Generates a security token from a SAML response/assertion within the response.
        /// </summary>
        /// <param name="assertion">String containing the SAML response/assertion.</param>
        /// <param name="securityTokenHandlers"></param>
        /// <returns>Equivalent security token, which will likely be some form of System.Security.Token.SamlSecurityToken.</returns>
        public static SecurityToken GetSecurityToken(this string assertion, SecurityTokenHandlerCollection securityTokenHandlers)
        {
            if (string.IsNullOrWhiteSpace(assertion))
            {
                throw new ArgumentNullException("assertion");
            }

            using (StringReader reader = new StringReader(assertion))
            {
                using (XmlReader xmlReader = XmlReader.Create(reader))
                {
                    return securityTokenHandlers.ReadToken(xmlReader);
                }
            }
        }

        /// <summary>
        /// Validates a security token using the security handlers.
        /// </summary>
        /// <param name="securityToken"></param>
        /// <param name="securityTokenHandlers"></param>
        /// <returns></returns>
        /// <remarks>
        /// Can only handle a single assertion in the SAML response.
        /// Not supporting identity impersonation. I.e., can only handle a single identity.
        /// </remarks>
        public static ClaimsIdentity ValidateSecurityToken(this SecurityToken securityToken, SecurityTokenHandlerCollection securityTokenHandlers)
        {
            if (securityTokenHandlers == null)
            {
                throw new ArgumentNullException("securityTokenHandlers");
            }

            return securityTokenHandlers.ValidateToken(securityToken).First();
        }

        /// <summary>
        /// Retrieves the friendly-name of the identity.
        /// </summary>
        /// <param name="identity">The AG's identity.</param>
        /// <param name="samlSettings"></param>
        /// <returns></returns>
        public static string GetConfiguredName(this ClaimsIdentity identity, SamlSettings samlSettings)
        {
            if (samlSettings == null)
            {
                throw new ArgumentNullException("samlSettings");
            }

            // The original library defaulted to UPN should this be null. However, that is very
            // impractical, particularly for web installations. Users just don't have UPN's.
            if (string.IsNullOrWhiteSpace(samlSettings.ServiceProvider.NameClaimType))
            {
                return null;
            }

            Claim claim = identity.Claims.FirstOrDefault(c => c.Type.Equals(samlSettings.ServiceProvider.NameClaimType, StringComparison.Ordinal));
            return (claim == null ? null : claim.Value);
        }

        /// <summary>
        /// ToBase64 UTF8-encoded string.
        /// </summary>
        /// <param name="toConvert">String to base-64 encode.</param>
        /// <returns>Base-64 encoded string.</returns>
        public static string ToBase64(this string toConvert)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(toConvert));
        }

        /// <summary>
        /// ToBase64 a byte buffer.
        /// </summary>
        /// <param name="toConvert">Byte[] to base-64 encode.</param>
        /// <returns>Base-64 encoded string.</returns>
        public static string ToBase64(this byte[] toConvert)
        {
            return Convert.ToBase64String(toConvert);
        }

        /// <summary>
        /// Converts a base64 string to a UTF8 encoded string.
        /// </summary>
        /// <param name="toConvert">Base-64 encoded string to decode.</param>
        /// <returns>Decoded string.</returns>
        public static string FromBase64(this string toConvert)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(toConvert));
        }

        /// <summary>
        /// Provides an escaped format of the string for use in post requests. The string
        /// is data-escaped, taking the assumption it is being passed as data.
        ///
        /// If a string contains any reserved characters, those characters are
        /// converted to their equivalent hexadecimal representation (%hexdigits).
        ///
        ///         '\n' - \%0A
        ///         '\t' - \%09
        ///         ' ' - %20
        ///         ':' - %3A
        ///         ';' - %3B
        ///         '=' - %3D
        ///         '+' - %2B
        ///         ',' - %2C
        ///         '#' - %23
        ///         '&amp;' - %26
        ///         '/' - %2F
        ///         '%' - %25
        /// </summary>
        /// <param name="toEncode">String to be encoded.</param>
        /// <returns>Escaped format of the string for use in post requests.</returns>
        public static string UrlDataEncode(this string toEncode)
        {
            return Uri.EscapeDataString(toEncode);
        }

        /// <summary>
        /// Converts a string that has been encoded for transmission in a URI to its unescaped representation.
        /// </summary>
        /// <param name="toDecode"></param>
        /// <returns></returns>
        public static string UrlDataDecode(this string toDecode)
        {
            return Uri.UnescapeDataString(toDecode);
        }

        /// <summary>
        /// Compresses the specified input stream.
        /// </summary>
        /// <param name="input">The input stream to be compressed.</param>
        /// <returns>The compress data as a byte array.</returns>
        public static byte[] Compress(Stream input)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (DeflateStream outputStream = new DeflateStream(memoryStream, CompressionMode.Compress))
                {
                    input.CopyTo(outputStream);
                    outputStream.Close();
                    return memoryStream.ToArray();
                }
            }
        }

        /// <summary>
        /// Compresses the specified input string.
        /// </summary>
        /// <param name="input">The input string to be compressed.</param>
        /// <returns>The compressed data as a byte array.</returns>
        public static byte[] Compress(this string input)
        {
            using (MemoryStream inputStream = new MemoryStream())
            {
                using (StreamWriter writer = new StreamWriter(inputStream))
                {
                    writer.Write(input);
                    writer.Flush();

                    inputStream.Position = 0;

                    return Compress(inputStream);
                }
            }
        }

        /// <summary>
        /// Decompresses a deflate-compressed string.
        /// </summary>
        /// <param name="input">Bytes of the compressed string to decompress.</param>
        /// <returns>The decompressed string.</returns>
        public static string Decompress(this byte[] input)
        {
            using (MemoryStream outputStream = new MemoryStream())
            {
                using (MemoryStream inputStream = new MemoryStream(input))
                {
                    using (DeflateStream decompressor = new DeflateStream(inputStream, CompressionMode.Decompress))
                    {
                        decompressor.CopyTo(outputStream);
                    }

                }

                return Encoding.UTF8.GetString(outputStream.ToArray());
            }
        }
    }
}
