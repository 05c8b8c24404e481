/*
 * Builds the SAML 2.0 metadata document that describes this service provider and returns it as a
 * compact XML string. A single entity descriptor, keyed by the configured service provider URI,
 * gets one service provider single sign-on role. Settings decide which assertion consumer
 * endpoints, signing key and encryption key go into that role, and whether the whole document is
 * signed. The descriptor is then written through the metadata serializer into memory and read back
 * as text.
 */
namespace Obrotro.DeliveryServices.Authentication.Saml20.Metadata
{
    using System;
    using System.IdentityModel.Metadata;
    using System.IdentityModel.Tokens;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// A XML metadata builder for the Service Provider (SP) data in Obrotro.DeliveryServices.Authentication.Saml20. 
    /// </summary>
    public static class ServiceProviderMetadataBuilder
    {
        /// <summary>
        /// Signature Algorithm for metadata signing.
        /// </summary>
        public const string SignatureAlgorithm = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

        /// <summary>
        /// The digest algorithm for metadata signing.
        /// </summary>
        public const string DigestAlgorithm = "http://www.w3.org/2001/04/xmlenc#sha256";

        /// <summary>
        /// Returns the metadata XML for the Service Provider.
        /// </summary>
        /// <param name="samlManager">The SAML manager.</param>
        /// <param name="location">The current resource location.</param>
        /// <returns>The serialized <see cref="EntityDescriptor" />.</returns>
        public static string GetServiceProviderMetadata(this SamlManager samlManager, string location)
        {
            // Extension on SamlManager, so callers write
            // manager.GetServiceProviderMetadata(location); the entity id is the service provider
            // URI in string form.
            var entityDescriptor = new EntityDescriptor(new EntityId(samlManager.Settings.ServiceProvider.Uri.ToString()));

            // Add the service provider configuration
            var sso = new ServiceProviderSingleSignOnDescriptor();
            entityDescriptor.RoleDescriptors.Add(sso);
            // Always advertised, whatever the signing settings below.
            sso.WantAssertionsSigned = true;
            sso.ProtocolsSupported.Add(new Uri(Obrotro.DeliveryServices.Authentication.Saml20.SamlConstants.SamlProtocolNamespace));

            // configure the assertion consumer service (ACS) indexed end points.
            if (!samlManager.Settings.ServiceProvider.RequireArtifactResolution)
            {
                // POST (index 0) and Redirect (index 1) endpoints are published only when artifact
                // resolution is not required; both point at the same location, which must be an
                // absolute URI or the Uri constructor throws.
                sso.AssertionConsumerServices.Add(
                    0, 
                    new IndexedProtocolEndpoint(
                        0, 
                        new Uri(Obrotro.DeliveryServices.Authentication.Saml20.SamlConstants.PostBindingUri), 
                        new Uri(location)));
                sso.AssertionConsumerServices.Add(
                    1, 
                    new IndexedProtocolEndpoint(
                        1, 
                        new Uri(Obrotro.DeliveryServices.Authentication.Saml20.SamlConstants.RedirectBindingUri), 
                        new Uri(location)));
            }

            // a signing certificate is optional. None results in no signed request capability and AuthenticationRequestsSigned False
            if (samlManager.Settings.ServiceProvider.RequestSigning.Enabled
                && samlManager.Settings.ServiceProvider.RequestSigning.SigningCertificate != null)
            {
                // update indicates authentication requests signed
                sso.AuthenticationRequestsSigned = true;
                // The artifact endpoint at index 2 is added only inside the signing branch, so
                // with signing off and artifact resolution required the role has no assertion
                // consumer endpoints.
                sso.AssertionConsumerServices.Add(
                    2, 
                    new IndexedProtocolEndpoint(
                        2, 
                        new Uri(Obrotro.DeliveryServices.Authentication.Saml20.SamlConstants.ArtifactResolutionBindingUri), 
                        new Uri(location)));

                // The public certificate is embedded as raw X.509 data so the identity provider
                // can check signed authentication requests.
                sso.Keys.Add(
                    new KeyDescriptor
                        {
                            Use = KeyType.Signing,
                            KeyInfo =
                                new SecurityKeyIdentifier(
                                new X509RawDataKeyIdentifierClause(
                                    samlManager.Settings.ServiceProvider.RequestSigning.SigningCertificate))
                        });
            }
            else
            {
                // Set explicitly when signing is disabled or no certificate is configured, even if
                // a certificate exists with signing off.
                sso.AuthenticationRequestsSigned = false;
            }

            // provide a public encryption key
            if (samlManager.Settings.ServiceProvider.EncryptionCertificates.Export != null)
            {
                // Added independently of signing, so a role can carry an encryption key, a signing
                // key, both or neither.
                sso.Keys.Add(
                    new KeyDescriptor
                        {
                            Use = KeyType.Encryption,
                            KeyInfo =
                                new SecurityKeyIdentifier(
                                new X509RawDataKeyIdentifierClause(
                                    samlManager.Settings.ServiceProvider.EncryptionCertificates.Export))
                        });
            }

            // sign the metadata
            if (samlManager.Settings.ServiceProvider.RequestSigning.SigningCertificate != null)
            {
                // Depends only on the certificate being present, not on RequestSigning.Enabled;
                // with credentials set, the serializer signs the document using RSA-SHA256 and a
                // SHA-256 digest.
                entityDescriptor.SigningCredentials =
                    new SigningCredentials(
                        new X509AsymmetricSecurityKey(
                            samlManager.Settings.ServiceProvider.RequestSigning.SigningCertificate), 
                        ServiceProviderMetadataBuilder.SignatureAlgorithm, 
                        ServiceProviderMetadataBuilder.DigestAlgorithm, 
                        new SecurityKeyIdentifier(
                            new X509RawDataKeyIdentifierClause(
                                samlManager.Settings.ServiceProvider.RequestSigning.SigningCertificate)));
            }

            using (var xmlStream = new MemoryStream())
            {
                // No indentation and no XML declaration keep the output compact; disposing the
                // writer at the end of this block flushes its buffered output into the stream,
                // which stays open for reading.
                using (var xmlWriter =
                    XmlWriter.Create(
                        xmlStream, 
                        new XmlWriterSettings
                            {
                                Indent = false, 
                                OmitXmlDeclaration = true
                            }))
                {
                    var serializer = new MetadataSerializer();
                    serializer.WriteMetadata(xmlWriter, entityDescriptor);
                }

                xmlStream.Flush();
                // Rewinding is required; without it the reader starts at the end of the written
                // data and returns an empty string.
                xmlStream.Position = 0L;

                // Disposing the reader also disposes the memory stream, which the outer using then
                // disposes again harmlessly.
                using (var reader = new StreamReader(xmlStream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
