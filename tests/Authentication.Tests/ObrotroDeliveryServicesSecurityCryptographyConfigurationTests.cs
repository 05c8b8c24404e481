using System;
using System.IO;
using System.Xml;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Cryptography.Signature;
using Xunit;

namespace Authentication.Tests.Security
{
    /// <summary>
    /// Part 114's cryptography section, as the web application (075) registers it: the signature algorithms that
    /// sign and verify tokens (066) for a certificate's signature OID, and the named HMAC keys.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class ObrotroDeliveryServicesSecurityCryptographyConfigurationTests : IDisposable
    {
        private const string Signature = "Obrotro.DeliveryServices.Security.Cryptography.Signature.EnvelopedXmlSignature, Obrotro.DeliveryServices.Security";

        private readonly string configPath = Path.Combine(Path.GetTempPath(), "crypto-" + Guid.NewGuid().ToString("N") + ".config");

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(configPath);
        }

        // The entry for the certificate's OID signs with its URIs and verifies only its own, untouched
        // signature; an entry whose class is no signature algorithm is left out.
        [Fact]
        public void ConfiguredAlgorithm_SignsAndVerifiesForTheCertificate()
        {
            var certificate = TestCertificates.Create();
            File.WriteAllText(configPath,
                "<?xml version=\"1.0\"?><configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"cryptography\" type=\"Obrotro.DeliveryServices.Security.Cryptography.Configuration.CryptographySection, Obrotro.DeliveryServices.Security\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices><cryptography><signatures>" +
                "<add oid=\"" + certificate.SignatureAlgorithm.Value + "\" class=\"" + Signature + "\" algorithm=\"http://www.w3.org/2001/04/xmldsig-more#rsa-sha256\" digestMethod=\"http://www.w3.org/2001/04/xmlenc#sha256\" />" +
                "<add oid=\"1.2.3\" class=\"System.Text.StringBuilder\" algorithm=\"a\" digestMethod=\"d\" />" +
                "</signatures><hmacs><add name=\"appShortcuts\" key=\"k1\" /></hmacs></cryptography></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(configPath);

            var settings = new CryptographicSettingsConfigurationParser().CreateCryptographicSettings();

            Assert.Equal(new[] { certificate.SignatureAlgorithm.Value }, settings.XmlSignatureAlgorithms.Keys);
            Assert.Equal("k1", settings.HmacSettings["appShortcuts"].Key);
            var signature = settings.XmlSignatureAlgorithms.GetSignature(certificate);
            var document = Load("<Assertion xmlns=\"urn:oasis:names:tc:SAML:1.0:assertion\" AssertionID=\"a1\"><Subject>alice</Subject></Assertion>");
            SignXml.Sign(document, certificate, signature);
            string signed = document.OuterXml;
            Assert.True(SignXml.Verify(Load(signed), certificate, signature));
            Assert.False(SignXml.Verify(Load(signed.Replace("alice", "mallory")), certificate, signature));
            var sha1 = new EnvelopedXmlSignature { SignatureUri = "http://www.w3.org/2000/09/xmldsig#rsa-sha1", DigestMethod = "http://www.w3.org/2000/09/xmldsig#sha1" };
            Assert.False(SignXml.Verify(Load(signed), certificate, sha1));
        }

        private static XmlDocument Load(string xml)
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(xml);
            return document;
        }
    }
}
