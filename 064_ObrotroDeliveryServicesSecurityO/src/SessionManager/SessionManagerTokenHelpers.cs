using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace Obrotro.DeliveryServices.Security.ObneZo.SessionManager
{
    using System;
    using System.Configuration;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.IO.Compression;
    using System.IO;
    using System.Text;
    using System.Web;
    using System.Xml;

    using Obrotro.DeliveryServices.Security.Claims.Specializations;
    using Obrotro.DeliveryServices.Security.ObneZo.Configuration.Settings;
    using Obrotro.DeliveryServices.Security.ObneZo.Helpers;

    /// <summary>
    /// Helper class for validing, parsing, and processing Session Manager tokens.
    /// </summary>
    public class SessionManagerTokenHelpers
    {
        #region Constants
        public static readonly string SessionManagerAuthScheme = "ObrotroSessionManagerAuth";
        private static readonly Obrotro.DeliveryServices.Diagnostics.Tracer Tracer = ObneZoTracer.Tracer;
        #endregion

        #region Private constants
        private const string IsPrelaunchClaimType = "obrotro/sessionmanager/claims/isprelaunch";

        private const string DisableAutoLogoffClaimType = "obrotro/sessionmanager/claims/disableautologoff";

        private const string TenantIdClaimType = "obrotro/sessionmanager/claims/tenantid";

        private const string AnonymousUserIdClaimType = "obrotro/sessionmanager/claims/anonymoususerid";

        private const string SessionManagerAudienceRestrictionUri = "http://obrotro.com/sessionmanager";
        #endregion

        #region Private fields
        private readonly SecurityTokenHandler TokenHandler;
        #endregion

        #region Used instead of constructors
        private
            SessionManagerTokenHelpers()
        {
        }
        #endregion

        /// <summary>
        ///  Instantiates a new instance of the SessionManagerTokenHelpers class.        
        /// </summary>
        public SessionManagerTokenHelpers(SessionManagerSettings sessionManagerSettings, string storeName)
        {
            ConfigurationBasedIssuerNameRegistry issuerNameRegistry = new ConfigurationBasedIssuerNameRegistry();
            List<Uri> allowedAudienceUris = new List<Uri>();
            allowedAudienceUris.Add(new Uri(SessionManagerAudienceRestrictionUri));

            if (sessionManagerSettings == null)
            {
                throw new ArgumentNullException("sessionManagerSettings");
            }

            if (sessionManagerSettings.CertificateValidationMode == null)
            {
                throw new ArgumentNullException("sessionManagerSettings.CertificateValidationMode");
            }

            X509CertificateValidator certificateValidationMode;
            switch (sessionManagerSettings.CertificateValidationMode)
            {
                case "ChainTrust":
                    certificateValidationMode = X509CertificateValidator.ChainTrust;
                    break;
                case "PeerTrust":
                    certificateValidationMode = X509CertificateValidator.PeerTrust;
                    break;
                case "PeerOrChainTrust":
                    certificateValidationMode = X509CertificateValidator.PeerOrChainTrust;
                    break;
                case "None":
                    certificateValidationMode = X509CertificateValidator.None;
                    break;
                default:
                    Tracer.WriteVerbose("[SessionManagerTokenHelpers::Constructor] configured CertificateValidationMode did not match ChainTrust, PeerTrust, PeerOrChainTrust, or None. Defaulting to ChainTrust");
                    certificateValidationMode = X509CertificateValidator.ChainTrust;
                    break;
            }

            Tracer.WriteVerbose("[SessionManagerTokenHelpers::Constructor] CertificateValidationMode: {0}", certificateValidationMode.GetType());

            foreach (TrustedIssuerSettings trustedIssuer in sessionManagerSettings.TrustedIssuers)
            {
                Tracer.WriteVerbose("[SessionManagerTokenHelpers::Constructor] Found TrustedIssuer Thumbprint:{0}, Name:{1}", trustedIssuer.Thumbprint, trustedIssuer.Name);
                issuerNameRegistry.AddTrustedIssuer(trustedIssuer.Thumbprint, trustedIssuer.Name);

                //add the tenant and storeName specific audience restriction uri (convention is tenantid/storename) where there is a tenant id
                if (!String.IsNullOrEmpty(trustedIssuer.TenantId))
                {
                    string audienceRestrictionUri = "http://" + trustedIssuer.TenantId + "/" + storeName;
                    Tracer.WriteVerbose("[SessionManagerTokenHelpers::Constructor] Adding tenant specific audience restriction uri {0}",audienceRestrictionUri);
                    allowedAudienceUris.Add(new Uri(audienceRestrictionUri));
                }
            }

            this.TokenHandler = new Saml2SecurityTokenHandler
            {
                Configuration = new SecurityTokenHandlerConfiguration
                {
                    AudienceRestriction = { AudienceMode = AudienceUriMode.BearerKeyOnly },
                    CertificateValidator = certificateValidationMode,
                    IssuerNameRegistry = issuerNameRegistry
                }
            };

            foreach (Uri audienceUri in allowedAudienceUris)
            {
                Tracer.WriteVerbose("[SessionManagerTokenHelpers::Constructor] Adding AudienceRestrictionUri:{0} to the security token handler configuration", audienceUri);
                this.TokenHandler.Configuration.AudienceRestriction.AllowedAudienceUris.Add(audienceUri);
            }
        }

        /// <summary>
        /// Parses a session manager xml token string.
        /// </summary>
        /// <param name="xmlTokenString">
        /// The xml token string.
        /// </param>
        /// <returns>
        /// The Saml 2 security token for the session manager.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the <paramref name="xmlTokenString"/> is null.
        /// </exception>
        private Saml2SecurityToken ParseSessionManagerXmlTokenString(string xmlTokenString)
        {
            if (string.IsNullOrEmpty(xmlTokenString))
            {
                throw new ArgumentNullException("xmlTokenString");
            }

            using (StringReader stringReader = new StringReader(xmlTokenString))
            {
                using (XmlReader xmlReader = XmlReader.Create(stringReader))
                {
                    return this.TokenHandler.ReadToken(xmlReader) as Saml2SecurityToken;
                }
            }
        }

        /// <summary>
        /// Validates that the provided session manager SAML token is valid.
        /// </summary>
        /// <param name="token">
        /// The Saml 2 security token to validate as a session manager token.
        /// </param>
        /// <returns>
        /// The validated Saml 2 token's ClaimsIssuer.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the <paramref name="token"/> is null.
        /// </exception>
        private ClaimsIdentity ValidateSessionManagerSamlToken(Saml2SecurityToken token)
        {
            if (token == null)
            {
                throw new ArgumentNullException("token");
            }

            return this.TokenHandler.ValidateToken(token).FirstOrDefault();
        }

        /// <summary>
        /// Get the session manager token string from the authorization header field of an HTTP request.
        /// </summary>
        /// <param name="authorizeHeader">
        /// String with the authorization header.
        /// </param>
        /// <returns>
        /// String with session manager token.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the <paramref name="authorizeHeader"/> is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// Thrown when the authorization header is invalid.
        /// </exception>
        private string GetSessionManagerTokenStringFromHeader(string authorizeHeader)
        {
            if (string.IsNullOrEmpty(authorizeHeader))
            {
                throw new ArgumentNullException("authorizeHeader");
            }

            if (authorizeHeader.Length < SessionManagerAuthScheme.Length)
            {
                throw new ArgumentException(Properties.Resources.HeaderInvalid);
            }

            string authSchemeHeader = authorizeHeader;
            if (!authSchemeHeader.StartsWith(SessionManagerAuthScheme))
            {
                int index = authSchemeHeader.IndexOf(SessionManagerAuthScheme, StringComparison.Ordinal);

                // Make sure to skip leading and trailing white spaces.
                authSchemeHeader = authSchemeHeader.Substring(index).Trim();
            }

            // This implementation currently only reads the first mutually supported authentication scheme.
            authSchemeHeader = authSchemeHeader.Substring(SessionManagerAuthScheme.Length).Trim();
            return authSchemeHeader;
        }

        /// <summary>
        /// Deserializes a session manager token.
        /// </summary>
        /// <param name="token">
        /// The base 64 encoded deflated token string.
        /// </param>
        /// <returns>
        /// The serialized xml token string.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown if the <paramref name="token"/> is null.
        /// </exception>
        private string DeserializeSessionManagerToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                throw new ArgumentNullException("token");
            }

            string urlDecodedToken = HttpUtility.UrlDecode(token);
            byte[] arr = Convert.FromBase64String(urlDecodedToken);
            using (MemoryStream outputStream = new MemoryStream())
            {
                using (MemoryStream ms = new MemoryStream(arr))
                {
                    using (DeflateStream compress =
                        new DeflateStream(ms, CompressionMode.Decompress))
                    {
                        compress.CopyTo(outputStream);
                    }
                }

                return Encoding.UTF8.GetString(outputStream.ToArray());
            }
        }

        /// <summary>
        /// Parses the session manager claims array and populates a session manager data class.
        /// </summary>
        /// <param name="sessionManagerClaims">
        /// The serialized claims from the session manager token.
        /// </param>
        /// <returns>
        /// Session manager data.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the <paramref name="sessionManagerClaims"/> is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// Thrown when an invalid claim type was found in the session manager claims.
        /// </exception>
        private SessionManagerData ParseSessionManagerClaims(IEnumerable<Claim> sessionManagerClaims)
        {
            if (sessionManagerClaims == null)
            {
                throw new ArgumentNullException("sessionManagerClaims");
            }

            SessionManagerData sessionManagerData = new SessionManagerData();

            foreach (Claim sessionManagerClaim in sessionManagerClaims)
            {
                switch (sessionManagerClaim.Type)
                {
                    case IsPrelaunchClaimType:
                        Tracer.WriteVerbose("[SessionManagerTokenHelpers] found IsPrelaunchClaimType value={0}", sessionManagerClaim.Value);
                        sessionManagerData.IsPrelaunch = Boolean.Parse(sessionManagerClaim.Value);
                        break;
                    case DisableAutoLogoffClaimType:
                        Tracer.WriteVerbose("[SessionManagerTokenHelpers] found DisalbeAutoLogoffClaimType value={0}", sessionManagerClaim.Value);
                        sessionManagerData.DisableAutoLogoff = Boolean.Parse(sessionManagerClaim.Value);
                        break;
                    case TenantIdClaimType:
                        Tracer.WriteVerbose("[SessionManagerTokenHelpers] found TenantIdClaimType value={0}", sessionManagerClaim.Value);
                        sessionManagerData.TenantId = Guid.Parse(sessionManagerClaim.Value);
                        break;
                    case AnonymousUserIdClaimType:
                        Tracer.WriteVerbose("[SessionManagerTokenHelpers] found AnonymousUserIdClaimType value={0}", sessionManagerClaim.Value);
                        sessionManagerData.AnonymousUserId = sessionManagerClaim.Value;
                        break;
                    default:
                        throw new ArgumentException(String.Format(
                            "Invalid claim type provided in SAML token :{0}-{1}",
                            sessionManagerClaim.Type,
                            sessionManagerClaim.Value));
                }
            }

            return sessionManagerData;
        }

        /// <summary>
        ///  Public method to process the session manager token string from the Authorization header of an HTTP request.
        /// </summary>
        /// <param name="authorizationHeader">
        /// String value of the authorization header.
        /// </param>
        /// <returns>
        /// Populated session manager data on success, a default populated session manager data object when the token has no claims.
        /// </returns>
        /// <exception cref="InvalidTokenException">
        /// Thrown on parsing or lookup exceptions.
        /// </exception>
        public SessionManagerData ProcessSessionManagerAuthHeader(string authorizationHeader)
        {
            try
            {
                var sessionManagerTokenString = this.GetSessionManagerTokenStringFromHeader(authorizationHeader);
                var serializedSessionManagerTokenString = this.DeserializeSessionManagerToken(sessionManagerTokenString);
                var sessionManagerSaml2Token = this.ParseSessionManagerXmlTokenString(serializedSessionManagerTokenString);
                var sessionManagerClaimsIdentity = this.ValidateSessionManagerSamlToken(sessionManagerSaml2Token);

                return sessionManagerClaimsIdentity.Claims != null
                    ? this.ParseSessionManagerClaims(sessionManagerClaimsIdentity.Claims)
                    : new SessionManagerData();
            }
            catch (Exception e)
            {
                Tracer.WriteError("[SessionManagerTokenUtils] Exception during token processing : {0}", e);
                // wrapping exception up to a validation exception
                throw new InvalidTokenException();
            }
        }
    }
}
