using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Security.Principal;
using System.Xml;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Cryptography;
using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Abstractions;
using Obrotro.DeliveryServices.Security.Cryptography.Signature;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Saml11;
using Obrotro.DeliveryServices.Security.Tokens.Saml11.Factories;
using Xunit;

namespace Authentication.Tests.Security
{
    /// <summary>
    /// Part 066: the SAML 1.1 token manager that the web application registers (Saml11TokenManagerFactory), issuing,
    /// reading and refreshing signed, encrypted tokens.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class ObrotroDeliveryServicesSecurityTokensSaml11Tests : IDisposable
    {
        private readonly string configPath = Path.Combine(Path.GetTempPath(), "saml11-" + Guid.NewGuid().ToString("N") + ".config");

        private readonly ITokenManager manager;

        public ObrotroDeliveryServicesSecurityTokensSaml11Tests()
        {
            File.WriteAllText(configPath,
                "<?xml version=\"1.0\"?><configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"tokenManager\" type=\"Obrotro.DeliveryServices.Security.Tokens.Configuration.TokenManagerSection, Obrotro.DeliveryServices.Security\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices><tokenManager><services><service id=\"sts\" displayName=\"Token service\">" +
                "<relyingParties signingId=\"cert\" defaultLifetime=\"01:00:00\" maxLifetime=\"04:00:00\"><add id=\"sts\" encipherId=\"cert\" /></relyingParties>" +
                "<trustedIssuers decipherId=\"cert\"><add id=\"sts\" verifyId=\"cert\" /></trustedIssuers>" +
                "<allowedAudiences><audience url=\"https://store.example/\" /></allowedAudiences>" +
                "</service></services></tokenManager></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(configPath);

            var certificate = TestCertificates.Create();
            var signatures = new XmlSignaturesBase { { certificate.SignatureAlgorithm.Value, new EnvelopedSignature() } };
            var certificates = new CertificateManagerBase { { "cert", certificate } };
            certificates.CryptographicSettings = new CryptographicSettingsBase { XmlSignatureAlgorithms = signatures };
            var settings = new TokenManagerSettingsConfigurationParser().CreateTokenManagerSettings();
            manager = new Saml11TokenManagerFactory(settings, null, certificates).CreateTokenManager();
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(configPath);
        }

        private static IClaimsPrincipal Alice()
        {
            var claim = new Claim(null, "uri:test.claim.role", "admin", "string", "sts", "sts", new Dictionary<string, string>());
            return new ClaimsPrincipalFactoryBase().CreatePrincipal(new GenericIdentity("alice", "test"), new[] { claim });
        }

        private RequestTokenResponse Issue(string serviceId = "sts")
        {
            return manager.Services["sts"].TokenRequest(Alice(), new RequestToken
            {
                ServiceId = serviceId, ServiceUrl = "https://store.example/Citrix/Store", RequestedLifetime = "08:00:00", RequestTokenTemplate = "tpl"
            });
        }

        private static string Rewrite(string token, Func<string, string> change)
        {
            var xml = StringCompressor.Decompress(Convert.FromBase64String(token));
            return Convert.ToBase64String(StringCompressor.Compress(change(xml)));
        }

        [Fact]
        public void IssuedTokenIsReadBackAndRefreshedByItsService()
        {
            var service = manager.Services["sts"];
            Assert.IsType<TokenService>(service);

            var response = Issue();
            Assert.True(response.IsValid);
            Assert.Equal("sts", response.ServiceId);
            Assert.InRange(TimeSpan.Parse(response.Lifetime), TimeSpan.FromHours(3.99), TimeSpan.FromHours(4));
            Assert.DoesNotContain("admin", Assertion.XmlFromToken(response.Token).OuterXml);

            Assert.Same(service, manager.Services.ServiceForToken(response.Token));
            var token = service.Deserialize(response.Token);
            Assert.Equal("alice", token.Principal.Name);
            Assert.Equal("tpl", token.RequiredTokenTemplate);
            Assert.Equal("https://store.example/Citrix/Store", token.ServiceUrl);
            Assert.Contains(token.Principal.Claims, c => c.ClaimType == "uri:test.claim.role" && c.Value == "admin");

            var refreshed = service.RefreshTokenRequest(new RefreshToken { Token = response.Token, RequestedLifetime = "00:30:00" });
            Assert.True(refreshed.IsValid);
            Assert.Equal("alice", service.Deserialize(refreshed.Token).Principal.Name);
            Assert.InRange(TimeSpan.Parse(refreshed.Lifetime), TimeSpan.FromMinutes(29), TimeSpan.FromMinutes(31));
        }

        [Fact]
        public void ForeignTamperedOrUnknownTokensAreRefused()
        {
            var service = manager.Services["sts"];
            var token = Issue().Token;

            Assert.Throws<SignatureNotVerifiedException>(() => service.Deserialize(Rewrite(token, x => x.Replace(">alice<", ">mallory<"))));
            var foreign = Assert.Throws<IssuerNotTrustedException>(() => service.Deserialize(Rewrite(token, x => x.Replace("Issuer=\"sts\"", "Issuer=\"idp\""))));
            Assert.Contains("idp", foreign.Message);

            var unknown = Assert.Throws<RelyingPartyNotFoundException>(() => Issue("other"));
            Assert.Equal("Requested relying party: other not found in token service: sts.", unknown.Message);
            Assert.Throws<RelyingPartyNotFoundException>(() => manager.Services.ServiceForToken(Rewrite(token, x => x.Replace(">sts<", ">other<"))));
        }

        /// <summary>
        /// An enveloped RSA XML signature, in place of the algorithm class the configuration names.
        /// </summary>
        private sealed class EnvelopedSignature : IXmlSignature
        {
            public string SignatureUri { get; set; }

            public string DigestMethod { get; set; }

            public void Sign(XmlDocument document, X509Certificate2 certificate)
            {
                var signed = new SignedXml(document) { SigningKey = certificate.PrivateKey };
                var reference = new Reference("");
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                signed.AddReference(reference);
                signed.ComputeSignature();
                document.DocumentElement.AppendChild(document.ImportNode(signed.GetXml(), true));
            }

            public bool Verify(XmlDocument document, X509Certificate2 certificate)
            {
                var signed = new SignedXml(document);
                signed.LoadXml((XmlElement)document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
                return signed.CheckSignature(certificate, true);
            }
        }
    }
}
