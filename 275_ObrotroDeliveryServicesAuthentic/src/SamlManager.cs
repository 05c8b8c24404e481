using System;
using System.IdentityModel.Tokens;
using System.Web;
using System.Xml;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration;
using Obrotro.DeliveryServices.Authentication.Saml20.Diagnostics;
using Obrotro.DeliveryServices.Authentication.Saml20.IdGenerator;
using Obrotro.DeliveryServices.Authentication.Saml20.Models;
using Obrotro.DeliveryServices.Authentication.Saml20.Properties;
using Obrotro.DeliveryServices.Authentication.Saml20.TokenHandler;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.Authentication.Saml20
{
    /// <summary>
    /// Handles the SAML request and response operations.
    /// </summary>
    public class SamlManager
    {
        /// <summary>
        /// HTTP Method for requesting a SAML response.
        /// </summary>
        private const string HttpPostVerb = "POST";

        /// <summary>
        /// HTTP Method for a SAML Response.
        /// </summary>
        private const string HttpGetVerb = "GET";

        /// <summary>
        /// Path to insert the signature after in a SAML authentication request.
        /// </summary>
        private const string AuthenticationRequestIssuerXPath = "/samlp:AuthnRequest/saml:Issuer";

        /// <summary>
        /// Sets the SAML settings and SAML ID generator classes.
        /// </summary>
        /// <param name="samlSettings">The SAML settings defining how to configure the SAML module.</param>
        /// <param name="samlIdGenerator">Generates unique IDs for the various SAML transactions and protocols.</param>
        public SamlManager(SamlSettings samlSettings, ISamlIdGenerator samlIdGenerator)
        {
            if (samlSettings == null)
            {
                throw new ArgumentNullException("samlSettings");
            }

            if (samlIdGenerator == null)
            {
                throw new ArgumentNullException("samlIdGenerator");
            }

            Settings = samlSettings;
            SamlIdGenerator = samlIdGenerator;
            SecurityTokenHandlerFactory = ServiceLocation.GetInstance<ISecurityTokenHandlerFactory>(samlSettings.ServiceProvider.SecurityTokenHandlerFactoryName);
        }

        /// <summary>
        /// Settings used to set how SAML authentication is performed.
        /// </summary>
        public SamlSettings Settings { get; protected set; }

        /// <summary>
        /// Unique ID generator for SAML IDs.
        /// </summary>
        public ISamlIdGenerator SamlIdGenerator { get; protected set; }

        /// <summary>
        /// The security token handler factory.
        /// </summary>
        public ISecurityTokenHandlerFactory SecurityTokenHandlerFactory { get; protected set; }

        /// <summary>
        /// Creates the SAML Authentication request. Performs SAML signing if configured to do so.
        /// </summary>
        /// <returns>The SAML request.</returns>
        public string CreateSamlAuthenticationRequest()
        {
            if (Settings.ServiceProvider == null
                || Settings.ServiceProvider.Uri == null
                || Settings.IdentityProvider?.SingleSignOnService == null)
            {
                return null;
            }

            string id = SamlIdGenerator.GenerateId();

            const string SamlRequest = @"<samlp:AuthnRequest ID='{0}' Version='2.0' IssueInstant='{1}'  Destination='{2}' xmlns:samlp='urn:oasis:names:tc:SAML:2.0:protocol'>
  <Issuer xmlns='urn:oasis:names:tc:SAML:2.0:assertion'>{3}</Issuer>
</samlp:AuthnRequest>";

            object[] samlVariables =
            {
                id, SystemTime.Now.ToUniversalTime().ToString("o"), Settings.IdentityProvider.SingleSignOnService.Address, Settings.ServiceProvider.Uri
            };

            string assertion = string.Format(SamlRequest, samlVariables);

            if (!Settings.ServiceProvider.RequestSigning.Enabled)
            {
                // Request is not to be signed return
                return assertion;
            }

            // Perform saml signing
            XmlDocument samlRequestXmlDocument = new XmlDocument
                                                 {
                                                     PreserveWhitespace = false
                                                 };

            samlRequestXmlDocument.LoadXml(assertion);

            XmlDocument signedXmlDocument = samlRequestXmlDocument.Sign(
                id,
                Settings.ServiceProvider.RequestSigning.SigningCertificate,
                Settings.ServiceProvider.RequestSigning.Algorithm,
                AuthenticationRequestIssuerXPath);

            return signedXmlDocument?.InnerXml;
        }

        /// <summary>
        /// Process the saml authentication request and return the redirect (GET) request for inclusion into
        /// the HTTP Location header.
        /// </summary>
        /// <param name="relayState">Relay state parameter (optional). The IdP will preserve the encoded relay state.</param>
        /// <returns>HTTP redirect response URI for the SAML authentication request.</returns>
        public Uri CreateSamlAuthenticationRequestRedirectUri(string relayState = null)
        {
            if (!Settings.IdentityProvider.SingleSignOnService.IsRedirectBinding())
            {
                return null;
            }

            if (Settings.IdentityProvider.SingleSignOnService.RedirectAddress == null)
            {
                return null;
            }

            string encodedSamlAuthenticationRequest = CreateSamlAuthenticationRequest()
                .Compress()
                .ToBase64()
                .UrlDataEncode();

            return relayState != null
                       ? new Uri(
                           $"{Settings.IdentityProvider.SingleSignOnService.RedirectAddress}?SAMLRequest={encodedSamlAuthenticationRequest}&RelayState={relayState.UrlDataEncode()}")
                       : new Uri($"{Settings.IdentityProvider.SingleSignOnService.RedirectAddress}?SAMLRequest={encodedSamlAuthenticationRequest}");
        }

        /// <summary>
        /// Processes the response from the saml identity provider.
        /// </summary>
        /// <param name="request">The HTTP request to process to extract the SAML response or artifact from.</param>
        /// <returns>The SamlResult.</returns>
        public SamlResult ProcessResponse(HttpRequestBase request)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (!HttpGetVerb.Equals(request.HttpMethod, StringComparison.OrdinalIgnoreCase)
                && !HttpPostVerb.Equals(request.HttpMethod, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentOutOfRangeException("request", string.Format(Resources.InvalidHttpVerbForSamlResponseFormat, request.HttpMethod));
            }

            if (HttpPostVerb.Equals(request.HttpMethod, StringComparison.OrdinalIgnoreCase))
            {
                // 'The contents of this parameter is the base64 encoding of a SAML
                // protocol message in the form of an XML document. The URL-encoding
                // performed by HTML forms is not applied when sending this value in a
                // POST binding.'
                return ProcessSamlResponse(request.Unvalidated.Form["SAMLResponse"], false);
            }

            // 'Because some HTTP user agents and systems have limited URL lengths,
            // artifact-based systems may be useful in mitigating those limitations.
            // Existing first-message artifact system mainly used in non-browser settings.'
            return request.QueryString["SAMLart"] == null
                       ? ProcessSamlResponse(request.QueryString["SAMLResponse"], true)
                       : ProcessSamlArtifact(request.QueryString["SAMLart"]);
        }

        /// <summary>
        /// Processes the SAML artifact returned from the IdP.
        /// </summary>
        /// <param name="artifact"></param>
        /// <returns></returns>
        public SamlResult ProcessSamlArtifact(string artifact)
        {
            if (string.IsNullOrEmpty(artifact))
            {
                return null;
            }

            return SamlProtocol.ResolveArtifact(artifact,
                SamlIdGenerator.GenerateId(),
                Settings,
                SecurityTokenHandlerFactory.CreateSecurityTokenHandlers(Settings));
        }

        /// <summary>
        /// Process the state data for the result of the web view login.
        /// </summary>
        /// <param name="samlData">The json string containing the web  view information.</param>
        /// <returns>The saml result.</returns>
        public SamlResult ProcessPackedSamlData(string samlData)
        {
            if (string.IsNullOrWhiteSpace(samlData))
            {
                throw new ArgumentNullException("samlData");
            }

            SamlWebViewResult webViewResult =
                SamlWebViewResult.FromWebViewResult(samlData);

            string concatenatedSamlData = webViewResult?.SamlResponse;

            if (string.IsNullOrWhiteSpace(concatenatedSamlData))
            {
                SamlTracer.Tracer.WriteError(
                    "Failed to retrieve or de-serialize the SAML web view result.");

                return null;
            }

            if (concatenatedSamlData.StartsWith("SAMLResponse"))
            {
                string samlResponse =
                    concatenatedSamlData.Substring("SAMLResponse".Length);

                return ProcessSamlResponse(samlResponse, false);
            }

            if (concatenatedSamlData.StartsWith("SAMLart"))
            {
                string samlArt =
                    concatenatedSamlData.Substring("SAMLart".Length);

                return ProcessSamlArtifact(samlArt);
            }

            // This is not a SAML response from the IdP.
            return null;
        }

        /// <summary>
        /// Validates the SAML response, extracting the assertion.
        /// </summary>
        /// <param name="base64EncodedResponse">The SAML response.</param>
        /// <param name="compressed">Indicates whether the response has been compressed or not.</param>
        /// <returns>The plaintext of the SAML assertion embedded in the response.</returns>
        /// <remarks>
        /// Validates successfully if the IdP is using a cert the SP knows about.
        /// </remarks>
        public SamlResult ProcessSamlResponse(string base64EncodedResponse, bool compressed)
        {
            if (string.IsNullOrWhiteSpace(base64EncodedResponse))
            {
                throw new ArgumentNullException("base64EncodedResponse");
            }

            if (Settings.ServiceProvider.RequireArtifactResolution)
            {
                // The service provider is configured to require artifact resolution but this
                // request is a regular response.
                SamlLogger.ArtifactResolutionRequired();
                return null;
            }

            string samlResponse = compressed
                           ? Convert.FromBase64String(base64EncodedResponse)
                                 .Decompress()
                           : base64EncodedResponse.FromBase64();

            string assertion = samlResponse.GetSamlAttributeFromResponse();

            if (string.IsNullOrWhiteSpace(assertion))
            {
                SamlTracer.Tracer.WriteError(
                    "Failed to extract the SAML assertion from the SAML response.");

                return null;
            }

            SecurityTokenHandlerCollection securityTokenHandlers = SecurityTokenHandlerFactory.CreateSecurityTokenHandlers(Settings);

            try
            {
                System.Security.Claims.ClaimsIdentity identity = assertion.GetSecurityToken(securityTokenHandlers).ValidateSecurityToken(securityTokenHandlers);

                return new SamlResult
                {
                    Assertion = assertion,
                    SamlResponse = samlResponse,
                    Identity = identity,
                    Name =
                       (identity?.IsAuthenticated ?? false)
                           ? identity.GetConfiguredName(Settings)
                           : null
                };
            }
            catch(Exception ex)
            {
                SamlLogger.SecurityTokenFailedValidation(ex);
                return null;
            }
        }

        /// <summary>
        /// Gets the saml request post page content.
        /// </summary>
        /// <param name="encodedRelayState">The relay state parameter, already encoded (optional).</param>
        /// <returns></returns>
        public string GetSamlRequestPostPage(string encodedRelayState = null)
        {
            return encodedRelayState != null
                       ? string.Format(
                           Resources.SamlRequestPostWithRelayStateTemplate,
                           Settings.IdentityProvider.SingleSignOnService.PostAddress,
                           CreateSamlAuthenticationRequest().ToBase64(),
                           encodedRelayState)
                       : string.Format(
                           Resources.SamlRequestPostTemplate,
                           Settings.IdentityProvider.SingleSignOnService.PostAddress,
                           CreateSamlAuthenticationRequest().ToBase64());
        }
    }
}
