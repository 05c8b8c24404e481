using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Web;
using System.Xml;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration;
using Obrotro.DeliveryServices.Authentication.Saml20.Diagnostics;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Logging.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.Saml20
{
    /// <summary>
    /// Helper methods for creating SAML protocol messages.
    /// </summary>
    public static class SamlProtocol
    {
        /// <summary>
        /// Path to insert the SAML blob in a SAML artifact resolution request.
        /// </summary>
        public const string ArtifactRequestIssuerXPath = "/soap:Envelope/soap:Body/samlp:ArtifactResolve/saml:Issuer";

        /// <summary>
        /// HTTPS connections cannot use PROV_RSA_SHA1, this is a possible value.
        /// PROV_RSA_SHA1 occurs when using a certificate generated with later versions
        /// of .NET.
        ///
        /// We could replace the key in software, although our licensing model means
        /// that some environments won't allow this.
        /// see http://support.microsoft.com/kb/948346 hotfix for steps to overcom this issue.
        /// Allows use of the old algorithm [PROV_RSA_AES == 24].
        /// </summary>
        private const int PROV_RSA_AES = 24;

        /// <summary>
        /// Template for a SAML artifact resolution request message.
        /// </summary>
        public const string ArtifactResolutionRequestTemplate = @"<soap11:Envelope xmlns:soap11='http://schemas.xmlsoap.org/soap/envelope/'>
  <soap11:Body><samlp:ArtifactResolve ID='{0}' IssueInstant='{1}' Version='2.0' Destination='{2}' xmlns:samlp='urn:oasis:names:tc:SAML:2.0:protocol'>
      <saml:Issuer xmlns:saml='urn:oasis:names:tc:SAML:2.0:assertion'>{3}</saml:Issuer>
      <samlp:Artifact>{4}</samlp:Artifact>
    </samlp:ArtifactResolve></soap11:Body>
</soap11:Envelope>";

        /// <summary>
        /// Creates a xml name space manager for SAML messages.
        /// </summary>
        /// <param name="xml">The document whose name table is used.</param>
        /// <returns>The XmlNamespace manager used to select parts of the SAML response.</returns>
        public static XmlNamespaceManager CreateSamlNamespaceManager(this XmlDocument xml)
        {
            if (xml == null)
            {
                return null;
            }

            XmlNamespaceManager manager = new XmlNamespaceManager(xml.NameTable);
            manager.AddNamespace("samlp", "urn:oasis:names:tc:SAML:2.0:protocol");
            manager.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
            manager.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
            manager.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
            manager.AddNamespace("md", "urn:oasis:names:tc:SAML:2.0:metadata");
            return manager;
        }

        /// <summary>
        /// Gets the saml attribute XML from a response after it has been verified for validity.
        /// </summary>
        /// <param name="signInResponseResult">Encapsulates the response from the IdP.</param>
        /// <returns>The assertion's XML if the status returned in the response is "success". Null otherwise.</returns>
        public static string GetSamlAttributeFromResponse(this string signInResponseResult)
        {
            XmlDocument samlResponse = new XmlDocument
                                       {
                                           PreserveWhitespace = true,
                                           XmlResolver = null
                                       };

            // Load the authentication response.
            samlResponse.LoadXml(signInResponseResult);
            XmlNamespaceManager xmlNamespaceManager = CreateSamlNamespaceManager(samlResponse);

            // Check status code
            XmlNode statusCode = samlResponse.SelectSingleNode("/samlp:Response/samlp:Status/samlp:StatusCode/@Value", xmlNamespaceManager);
            if (statusCode != null && statusCode.Value != "urn:oasis:names:tc:SAML:2.0:status:Success")
            {
                SamlLogger.IdPRejectedRequest(statusCode.Value);
                return null;
            }

            XmlNode assertionNode = samlResponse.SelectSingleNode("/samlp:Response/saml:Assertion", xmlNamespaceManager);
            if (assertionNode != null)
            {
                return assertionNode.OuterXml;
            }

            assertionNode = samlResponse.SelectSingleNode("/samlp:Response/saml:EncryptedAssertion", xmlNamespaceManager);
            return assertionNode?.OuterXml;
        }

        public static XmlDocument Sign(
            this XmlDocument xmlDocument,
            string id,
            X509Certificate2 signingCertificate,
            string signatureAlgorithm,
            string pathToInsertBeforeOrAfter,
            bool after = true)
        {
            if (xmlDocument == null)
            {
                throw new ArgumentNullException("xmlDocument");
            }

            if(string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }

            if (signingCertificate == null)
            {
                throw new ArgumentNullException("signingCertificate");
            }

            if (string.IsNullOrEmpty(signatureAlgorithm))
            {
                throw new ArgumentNullException("signatureAlgorithm");
            }

            if(string.IsNullOrEmpty(pathToInsertBeforeOrAfter))
            {
                throw new ArgumentNullException("pathToInsertBeforeOrAfter");
            }

            XmlDocument xmlDoc = new XmlDocument
            {
                PreserveWhitespace = false
            };
            xmlDoc.LoadXml(xmlDocument.OuterXml);

            KeyInfo keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(signingCertificate));

            Reference reference = new Reference();
            reference.Uri = "#" + id;
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());

            int provType = (signingCertificate.PrivateKey as RSACryptoServiceProvider).CspKeyContainerInfo.ProviderType;
            SignedXml signedXml = new SignedXml(xmlDoc);
            signedXml.KeyInfo = keyInfo;

            if (provType != PROV_RSA_AES)
            {
                string rsaPrivateKey = signingCertificate.PrivateKey.ToXmlString(true);
                RSACryptoServiceProvider rsaKey = new RSACryptoServiceProvider(2048, new CspParameters(PROV_RSA_AES))
                {
                    PersistKeyInCsp = false
                };
                rsaKey.FromXmlString(rsaPrivateKey);

                signedXml.SigningKey = rsaKey;
            }
            else
            {
                signedXml.SigningKey = signingCertificate.PrivateKey;
            }

            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            signedXml.SignedInfo.SignatureMethod = signatureAlgorithm;
            signedXml.AddReference(reference);

            signedXml.ComputeSignature();

            XmlNamespaceManager xmlNamespaceManager = CreateSamlNamespaceManager(xmlDoc);

            // Append the computed signature. The signature must be placed as the sibling of the Issuer element.

            // SP-Signed Authentication Request
            XmlNode issuerNode = xmlDoc.SelectSingleNode(pathToInsertBeforeOrAfter, xmlNamespaceManager);
            if (issuerNode?.ParentNode == null)
            {
                SamlTracer.Tracer.WriteError("Sign SAML: Failed to find the issuer node?");
                return null;
            }

            if (after)
            {
                issuerNode.ParentNode.InsertAfter(xmlDoc.ImportNode(signedXml.GetXml(), true), issuerNode);
            }
            else
            {
                issuerNode.ParentNode.InsertBefore(xmlDoc.ImportNode(signedXml.GetXml(), true), issuerNode);
            }

            return xmlDoc;
        }

        /// <summary>
        /// Resolves the SAML artifact via an artifact resolution request.
        /// </summary>
        /// <param name="artifact">The SAML artifact received by the SP.</param>
        /// <param name="samlRequestId">The ID of the artifact resolution request. Used to correlate the response.</param>
        /// <param name="settings">How to resolve the artifact to a real SAML response.</param>
        /// <param name="securityTokenHandlers">How to validate and read the security tokens.</param>
        /// <returns>The SAML result.</returns>
        public static SamlResult ResolveArtifact(string artifact, string samlRequestId, SamlSettings settings, System.IdentityModel.Tokens.SecurityTokenHandlerCollection securityTokenHandlers)
        {
            if (string.IsNullOrWhiteSpace(artifact))
            {
                throw new ArgumentNullException("artifact");
            }

            if (string.IsNullOrWhiteSpace(samlRequestId))
            {
                throw new ArgumentNullException("samlRequestId");
            }

            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            if (securityTokenHandlers == null)
            {
                return null;
            }

            // Don't attempt the resolution if the config lacks the relevant elements.
            if(settings.IdentityProvider.ArtifactResolutionAddress == null
                || settings.ServiceProvider == null
                || settings.ServiceProvider.Uri == null
                || settings.ServiceProvider.RequestSigning.SigningCertificate == null)
            {
                SamlLogger.ArtifactResolutionRequestedButNotConfigured();
                return null;
            }

            // Construct the request and sign it.
            XmlDocument request = new XmlDocument
                                  {
                                      PreserveWhitespace = false,
                                  };

            request.LoadXml(string.Format(ArtifactResolutionRequestTemplate,
                samlRequestId,
                DateTime.Now.ToUniversalTime().ToString("o"),
                settings.IdentityProvider.ArtifactResolutionAddress,
                settings.ServiceProvider.Uri,
                HttpUtility.HtmlEncode(artifact)));

            XmlDocument signedRequest = request.Sign(
                samlRequestId,
                settings.ServiceProvider.RequestSigning.SigningCertificate,
                settings.ServiceProvider.RequestSigning.Algorithm,
                ArtifactRequestIssuerXPath);

            // Resolve the artifact.
            XmlDocument resolvedArtifact = RequestArtifactResolution(signedRequest, settings.IdentityProvider.ArtifactResolutionAddress);

            return resolvedArtifact != null
                       ? ParseArtificateResolutionResponse(securityTokenHandlers, resolvedArtifact, settings)
                       : null;
        }

        /// <summary>
        /// Helper method for parsing artifact resolution responses.
        /// </summary>
        private static SamlResult ParseArtificateResolutionResponse(System.IdentityModel.Tokens.SecurityTokenHandlerCollection securityTokenHandlers, XmlDocument xmlDoc, SamlSettings samlSettings)
        {
            XmlNamespaceManager xmlNamespaceManager = CreateSamlNamespaceManager(xmlDoc);

            // Check status first
            XmlNode statusCodeNode = xmlDoc.SelectSingleNode("/soap:Envelope/soap:Body/samlp:ArtifactResponse/samlp:Status/samlp:StatusCode/@Value", xmlNamespaceManager);
            if (statusCodeNode != null && statusCodeNode.Value != "urn:oasis:names:tc:SAML:2.0:status:Success")
            {
                SamlLogger.IdPRejectedArtifactResolutionRequest(statusCodeNode.Value);
                return null;
            }

            // Extract the response from inside the SOAP body.
            XmlNode responseNode = xmlDoc.SelectSingleNode("/soap:Envelope/soap:Body/samlp:ArtifactResponse/samlp:Response", xmlNamespaceManager);

            if (responseNode == null)
            {
                SamlTracer.Tracer.WriteError("[ParseArtificateResolutionResponse] Failed to find the response node");
                return null;
            }

            string samlResponse = responseNode.OuterXml;
            string assertion = samlResponse.GetSamlAttributeFromResponse();

            if (string.IsNullOrWhiteSpace(assertion))
            {
                SamlTracer.Tracer.WriteError("[ParseArtificateResolutionResponse] Failed to find the assertion.");
                return null;
            }

            System.Security.Claims.ClaimsIdentity identity = assertion.GetSecurityToken(securityTokenHandlers).ValidateSecurityToken(securityTokenHandlers);

            return new SamlResult
            {
                Assertion = assertion,
                SamlResponse = samlResponse,
                Identity = identity,
                Name =
                        (identity?.IsAuthenticated ?? false)
                            ? identity.GetConfiguredName(samlSettings)
                            : null
            };
        }

        private static XmlDocument RequestArtifactResolution(XmlDocument envelopeDoc, Uri artifactResolutionAddress)
        {
#pragma warning disable SCS0027
            HttpWebRequest rstRequest = WebRequest.Create(artifactResolutionAddress) as HttpWebRequest;
#pragma warning restore SCS0027
            if (rstRequest == null)
            {
                throw new InvalidOperationException("Failed to create RST request");
            }

            rstRequest.Method = "POST";
            rstRequest.ContentType = "text/xml";
            rstRequest.Accept = String.Join(", ", new[] { "text/xml", "*/*" });
            rstRequest.AllowAutoRedirect = false;
            byte[] payloadBytes = Encoding.UTF8.GetBytes(envelopeDoc.InnerXml);

            using (Stream rstRequestStream = rstRequest.GetRequestStream())
            {
                rstRequestStream.Write(payloadBytes, 0, payloadBytes.Length);
            }

            HttpWebResponse response = rstRequest.GetResponse() as HttpWebResponse;
            Stream responseStream = response?.GetResponseStream();

            if (responseStream == null)
            {
                return null;
            }

            XmlDocument returnSamlResponse = new XmlDocument
            {
                XmlResolver = null
            };
            returnSamlResponse.Load(responseStream);
            return returnSamlResponse;

        }
    }
}
