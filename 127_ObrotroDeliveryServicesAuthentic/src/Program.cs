/*
 * Command-line tool that reads SAML 2.0 identity provider metadata from a local file or an https
 * URL and rewrites one element of an XML configuration file to match it. Main validates the three
 * arguments and chooses the file or URL reader, and both readers pass an EntityDescriptor to
 * UpdateFromMetadata. That method builds an IdentityProviderSettings from the first identity
 * provider SSO descriptor. It then selects the target element by XPath and updates the single
 * sign-on, single logout, artifact resolution and signing certificate children in that order.
 * Every outcome is returned as an integer exit code.
 */
namespace Obrotro.DeliveryServices.Authentication.Saml20.MetadataUpdater
{
    using System;
    using System.IdentityModel.Metadata;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.ServiceModel.Security;
    using System.Xml;

    public class Program
    {
        // Success
        public const int Success = 0;

        // Argument Validation Errors
        public const int InvalidArguments = 1;

        public const int FileToUpdateNotExists = 2;

        public const int MetadataFileNotExists = 3;

        public const int FailedToReadMetadata = 4;

        public const int UrlMustBeHttps = 5;

        public const int EntityDescriptorNotFound = 6;

        public const int IdPSsoDescriptorNotFound = 7;

        public const int IdentityProviderNotFoundInUpdateDoc = 8;

        public const int NoSigningCertificatesSpecified = 9;

        public const int NoSsoBindingFound = 10;

        public const int NoResponseFromRemoteIdP = 11;

        public const int UpdateConfigurationIsInvalid = 12;

        // Exceptions
        public const int ExceptionThrown = -1;

        /// <summary>
        /// Expects exactly three non-blank arguments: the metadata location, the path of the
        /// configuration file to update, and an XPath that selects the identity provider element in
        /// that file. Returns one of the constants above as the exit code.
        /// </summary>
        public static int Main(string[] args)
        {
            try
            {
                string uri;
                string toUpdate;
                string xpath;
                if (!TryValidateArguments(args, out uri, out toUpdate, out xpath))
                {
                    return InvalidArguments;
                }

                // The target file is checked before any metadata is read, so a missing target
                // never triggers a download.
                if (!File.Exists(toUpdate))
                {
                    return FileToUpdateNotExists;
                }

                string path;
                // Anything that does not start with the file scheme goes to UpdateFromUrl, which
                // rejects non-https input with UrlMustBeHttps.
                return IsFileUri(uri, out path)
                           ? UpdateFromFile(path, toUpdate, xpath)
                           : UpdateFromUrl(uri, toUpdate, xpath);
            }
            catch (Exception e)
            {
                // Exceptions not caught further down, including any thrown while updating from a
                // metadata file, are printed here and reported as ExceptionThrown.
                Console.WriteLine(e);
                return ExceptionThrown;
            }
        }

        /// <summary>
        /// All three outputs stay null unless the method returns true.
        /// </summary>
        private static bool TryValidateArguments(string[] args, out string uri, out string toUpdate, out string xpath)
        {
            uri = null;
            toUpdate = null;
            xpath = null;

            if (args == null || args.Length != 3)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(args[0]) || string.IsNullOrWhiteSpace(args[1])
                || string.IsNullOrWhiteSpace(args[2]))
            {
                return false;
            }

            uri = args[0];
            toUpdate = args[1];
            xpath = args[2];
            return true;
        }

        private static bool IsFileUri(string uri, out string path)
        {
            path = null;

            if (uri.StartsWith(Uri.UriSchemeFile))
            {
                path = uri.Substring(Uri.UriSchemeFile.Length + Uri.SchemeDelimiter.Length);
                return true;
            }

            return false;
        }

        private static int UpdateFromFile(string filePath, string toUpdate, string xpath)
        {
            // Checks the metadata source; Main has already checked the target file.
            if (!File.Exists(filePath))
            {
                return MetadataFileNotExists;
            }

            using (var metadataFile = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // With validation mode None, the serializer does not validate the certificates
                // embedded in the metadata while reading it.
                var serializer = new MetadataSerializer { CertificateValidationMode = X509CertificateValidationMode.None };
                MetadataBase metadata;
                try
                {
                    metadata = serializer.ReadMetadata(metadataFile);
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                    return FailedToReadMetadata;
                }
                // Metadata whose root is not an EntityDescriptor, such as an EntitiesDescriptor,
                // becomes null through the as-cast and is reported as EntityDescriptorNotFound.
                // This call sits outside the try, so its exceptions go to Main.
                return UpdateFromMetadata(metadata as EntityDescriptor, toUpdate, xpath);
            }
        }

        private static int UpdateFromUrl(string uri, string toUpdate, string xpath)
        {
            // Plain http and every other scheme are refused before any request is made.
            if (!uri.StartsWith(Uri.UriSchemeHttps))
            {
                return UrlMustBeHttps;
            }

            try
            {
                var request = WebRequest.Create(uri);
                request.Method = "GET";

                // GetResponse throws on failures such as HTTP error statuses, and the catch below
                // reports those as FailedToReadMetadata. A null stream is the only case reported
                // as NoResponseFromRemoteIdP.
                var stream = request.GetResponse().GetResponseStream();
                if (stream == null)
                {
                    return NoResponseFromRemoteIdP;
                }

                var metadata = new MetadataSerializer { CertificateValidationMode = X509CertificateValidationMode.None }.ReadMetadata(stream);
                // Unlike the file path, UpdateFromMetadata runs inside this try. An exception
                // while parsing settings or while loading or saving the target is therefore also
                // reported as FailedToReadMetadata.
                return UpdateFromMetadata(metadata as EntityDescriptor, toUpdate, xpath);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                return FailedToReadMetadata;
            }
        }

        /// <summary>
        /// Steps run in a fixed order and stop at the first non-Success code. The target is written
        /// only at the end, so an early failure leaves the file on disk unchanged.
        /// </summary>
        private static int UpdateFromMetadata(EntityDescriptor entityDescriptor, string toUpdate, string xpath)
        {
            if (entityDescriptor == null)
            {
                return EntityDescriptorNotFound;
            }

            // Only the first identity provider SSO role in the entity is used; any others are
            // ignored.
            var idPSsoDescriptor = entityDescriptor.RoleDescriptors.FirstOrDefault(r => r is IdentityProviderSingleSignOnDescriptor)
                                   as IdentityProviderSingleSignOnDescriptor;
            if (idPSsoDescriptor == null)
            {
                return IdPSsoDescriptorNotFound;
            }

            var identityProviderSettings = ParseIdentityProviderSettings(idPSsoDescriptor);
            // Checked before the target is loaded, so metadata without a raw X.509 signing
            // certificate never touches the configuration file.
            if (identityProviderSettings.SigningCertificates.Count == 0)
            {
                return NoSigningCertificatesSpecified;
            }

            var doc = new XmlDocument();
            // With no resolver set, Load does not fetch external resources, such as DTDs, that the
            // document references.
            doc.XmlResolver = null;
            doc.Load(toUpdate);

            // The XPath is evaluated against the whole document, and its first match must be an
            // element. The updater methods look for their children relative to this element.
            var idpElement = doc.SelectSingleNode(xpath) as XmlElement;
            if (idpElement == null)
            {
                return IdentityProviderNotFoundInUpdateDoc;
            }

            var result = UpdateSsoBinding(identityProviderSettings, idpElement);
            if (result != Success)
            {
                return result;
            }

            result = UpdateSingleLogoutBinding(identityProviderSettings, idpElement);
            if (result != Success)
            {
                return result;
            }

            result = UpdateArtifactResolution(identityProviderSettings, idpElement);
            if (result != Success)
            {
                return result;
            }

            // Returns no code. If the element has no signingCertificates child, the certificates
            // are left as they were and the save still happens.
            UpdateSigningCertificates(identityProviderSettings, idpElement);
            doc.Save(toUpdate);
            return Success;
        }

        /// <summary>
        /// The Service constructor throws for any binding other than HTTP-Redirect, HTTP-POST or
        /// HTTP-Artifact. A sign-on or logout endpoint with another binding, such as SOAP,
        /// therefore makes parsing fail with an exception.
        /// </summary>
        private static IdentityProviderSettings ParseIdentityProviderSettings(IdentityProviderSingleSignOnDescriptor idPSsoDescriptor)
        {
            var identityProviderSettings = new IdentityProviderSettings
                                               {
                                                   WantsAuthenticationRequestsSigned =
                                                       idPSsoDescriptor.WantAuthenticationRequestsSigned
                                               };

            foreach (var singleSignOnService in idPSsoDescriptor.SingleSignOnServices)
            {
                identityProviderSettings.SingleSignOnServices.Add(new Service(singleSignOnService.Binding, singleSignOnService.Location));
            }

            foreach (var singleLogoutService in idPSsoDescriptor.SingleLogoutServices)
            {
                identityProviderSettings.SingleLogoutServices.Add(new Service(singleLogoutService.Binding, singleLogoutService.Location));
            }

            // Keys whose use is signing or unspecified qualify. Each raw X.509 data clause in
            // their KeyInfo becomes a certificate, and other clause types are skipped.
            var signingCertificates = idPSsoDescriptor.Keys.Where(securityKey => securityKey.Use != KeyType.Encryption)
                                                      .SelectMany(securityKey => securityKey.KeyInfo)
                                                      .OfType<
                                                       System.IdentityModel.Tokens.X509RawDataKeyIdentifierClause>()
                                                      .Select(
                                                          x509KeyClause =>
                                                          new System.Security.Cryptography.X509Certificates.
                                                              X509Certificate2(x509KeyClause.GetX509RawData()))
                                                      .Where(
                                                          certificate =>
                                                          certificate != null
                                                          && !string.IsNullOrWhiteSpace(certificate.Thumbprint));

            foreach (var certificate in signingCertificates)
            {
                // Two keys that carry the same certificate would make Add throw here on the
                // duplicate thumbprint.
                identityProviderSettings.SigningCertificates.Add(certificate.Thumbprint, certificate.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, false));
            }

            // ArtifactResolutionServices yields key/value pairs. When no SOAP endpoint exists,
            // FirstOrDefault returns the default pair, whose Value is null, and the next statement
            // checks for that.
            var artifactResollutionService = idPSsoDescriptor.ArtifactResolutionServices.FirstOrDefault(
                s =>
                s.Value.Binding.ToString().Equals(SamlConstants.SoapBindingUri, StringComparison.OrdinalIgnoreCase));
            identityProviderSettings.ArtifactResolutionAddress = artifactResollutionService.Value != null
                                                                     ? artifactResollutionService.Value.Location
                                                                     : null;

            return identityProviderSettings;
        }

        /// <summary>
        /// Replaces every add child of signingCertificates with one entry per certificate in the
        /// settings. The entries are placed right after a clear element, which is created and
        /// appended if absent.
        /// </summary>
        private static void UpdateSigningCertificates(IdentityProviderSettings identityProviderSettings, XmlElement idpElement)
        {
            var signingCertificatesElement = idpElement.SelectSingleNode("./signingCertificates") as XmlElement;
            if (signingCertificatesElement == null || signingCertificatesElement.OwnerDocument == null)
            {
                return;
            }

            // Existing add entries are removed first, so certificates dropped from the metadata do
            // not survive the update.
            var addElements = signingCertificatesElement.SelectNodes("./add");
            if (addElements != null)
            {
                foreach (var add in addElements)
                {
                    signingCertificatesElement.RemoveChild((XmlNode)add);
                }
            }

            var clearElement = signingCertificatesElement.SelectSingleNode("./clear") as XmlElement;
            if (clearElement == null)
            {
                clearElement = signingCertificatesElement.OwnerDocument.CreateElement("clear");
                signingCertificatesElement.AppendChild(clearElement);
            }

            foreach (var certificate in identityProviderSettings.SigningCertificates)
            {
                var add = signingCertificatesElement.OwnerDocument.CreateElement("add");
                add.SetAttribute("thumbprint", certificate.Key);
                add.SetAttribute("subject", certificate.Value);
                // Each new entry is inserted directly after clear, so the entries end up in
                // reverse dictionary enumeration order, between clear and any later siblings.
                signingCertificatesElement.InsertAfter(add, clearElement);
            }
        }

        /// <summary>
        /// Returns NoSsoBindingFound when the metadata lists neither an HTTP-POST nor an
        /// HTTP-Redirect endpoint. Returns UpdateConfigurationIsInvalid when the element has no
        /// singleSignOnService child.
        /// </summary>
        private static int UpdateSsoBinding(IdentityProviderSettings identityProviderSettings, XmlElement idpElement)
        {
            var postBinding = identityProviderSettings.SingleSignOnServices.FirstOrDefault(s => s.IsPostBinding());
            var redirectBinding = identityProviderSettings.SingleSignOnServices.FirstOrDefault(s => s.IsRedirectBinding());
            if (postBinding == null && redirectBinding == null)
            {
                return NoSsoBindingFound;
            }

            var ssoElement = idpElement.SelectSingleNode("./singleSignOnService") as XmlElement;
            if (ssoElement == null)
            {
                return UpdateConfigurationIsInvalid;
            }

            // POST wins whenever it exists: both bindings present gives "post", and only redirect
            // gives "redirect". The first endpoint of each binding supplies its address, and a
            // missing one is written as an empty attribute.
            var binding = redirectBinding != null && postBinding == null ? "redirect" : "post";
            ssoElement.SetAttribute("binding", binding);
            ssoElement.SetAttribute("post", postBinding != null ? postBinding.Address.ToString() : string.Empty);
            ssoElement.SetAttribute("redirect", redirectBinding != null ? redirectBinding.Address.ToString() : string.Empty);
            return Success;
        }

        /// <summary>
        /// Chooses bindings the same way as UpdateSsoBinding, except that having no logout
        /// endpoints is not an error.
        /// </summary>
        private static int UpdateSingleLogoutBinding(IdentityProviderSettings identityProviderSettings, XmlElement idpElement)
        {
            var postBinding = identityProviderSettings.SingleLogoutServices.FirstOrDefault(s => s.IsPostBinding());
            var redirectBinding = identityProviderSettings.SingleLogoutServices.FirstOrDefault(s => s.IsRedirectBinding());

            var sloElement = idpElement.SelectSingleNode("./singleLogoutService") as XmlElement;
            if (sloElement == null)
            {
                return UpdateConfigurationIsInvalid;
            }

            // With no POST or Redirect logout endpoint, the element is reset to post with both
            // addresses empty, so addresses from an earlier run are cleared.
            if (postBinding == null && redirectBinding == null)
            {
                sloElement.SetAttribute("binding", "post");
                sloElement.SetAttribute("post", string.Empty);
                sloElement.SetAttribute("redirect", string.Empty);
                return Success;
            }

            var binding = redirectBinding != null && postBinding == null ? "redirect" : "post";
            sloElement.SetAttribute("binding", binding);
            sloElement.SetAttribute("post", postBinding != null ? postBinding.Address.ToString() : string.Empty);
            sloElement.SetAttribute("redirect", redirectBinding != null ? redirectBinding.Address.ToString() : string.Empty);
            return Success;
        }

        /// <summary>
        /// Requires an artifactResolutionService child. The address comes from the SOAP artifact
        /// resolution endpoint picked during parsing, or is set to empty when there was none.
        /// </summary>
        private static int UpdateArtifactResolution(IdentityProviderSettings identityProviderSettings, XmlElement idpElement)
        {
            var artifactResolutionElement = idpElement.SelectSingleNode("./artifactResolutionService") as XmlElement;
            if (artifactResolutionElement == null)
            {
                return UpdateConfigurationIsInvalid;
            }

            artifactResolutionElement.SetAttribute(
                "address",
                identityProviderSettings.ArtifactResolutionAddress != null
                    ? identityProviderSettings.ArtifactResolutionAddress.ToString()
                    : string.Empty);
            return Success;
        }
    }
}
