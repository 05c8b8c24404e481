using System;
using System.Configuration;
using System.IO;
using System.Xml;
using Authentication.Tests.Security;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration.Properties;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Xunit;

namespace Authentication.Tests.Saml20Configuration
{
    /// <summary>
    /// The SAML configuration element of part 022 (the saml element of the samlForms and cloud
    /// authentication sections): settings built from config, its rules and its model mapping.
    /// </summary>
    public class Saml20ConfigurationTests
    {
        /// <summary>Holds the element as the sections of 023 and 242 do.</summary>
        private class HostSection : ConfigurationSection
        {
            [ConfigurationProperty("saml")]
            public SamlElement Saml => (SamlElement)this["saml"];

            public static SamlElement Load(string binding = "redirect", string artifact = "false", string signing = "",
                string export = "enc", string encryption = "<add certificateManagerId=\"enc\" /><add certificateManagerId=\"gone\" />")
            {
                var xml = "<s><saml><identityProvider>"
                    + "<singleSignOnService binding=\"" + binding + "\" redirect=\"https://idp.test/sso?r=1\" post=\"https://idp.test/sso-post\" />"
                    + "<singleLogoutService binding=\"post\" redirect=\"https://idp.test/slo\" post=\"https://idp.test/slo-post\" />"
                    + "<artifactResolutionService address=\"https://idp.test/ars\" />"
                    + "<signingCertificates><add thumbprint=\"AB12\" subject=\"CN=idp\" /></signingCertificates>"
                    + "</identityProvider>"
                    + "<serviceProvider uri=\"https://sp.test/\" nameClaimType=\"upn\" requireArtifactResolution=\"" + artifact + "\" securityTokenHandlerFactory=\"default\">"
                    + "<requestSigning " + signing + " />"
                    + "<encryptionCertificates export=\"" + export + "\">" + encryption + "</encryptionCertificates>"
                    + "</serviceProvider></saml></s>";
                var section = new HostSection();
                section.DeserializeSection(XmlReader.Create(new StringReader(xml)));
                return section.Saml;
            }
        }

        private static CertificateManagerBase Certificates()
        {
            return new CertificateManagerBase { { "sign", TestCertificates.Create() }, { "enc", TestCertificates.Create() } };
        }

        [Fact]
        public void BuildsSamlSettingsFromConfig()
        {
            var certificates = Certificates();
            var settings = HostSection.Load(artifact: "true", signing: "enabled=\"true\" certificateManagerId=\"sign\"").BuildSamlSettings(certificates);

            var idp = settings.IdentityProvider;
            Assert.Equal(new Uri("https://idp.test/sso?r=1"), idp.SingleSignOnService.Address);
            Assert.Equal(new Uri("https://idp.test/slo-post"), idp.SingleLogoutService.Address);
            Assert.Equal(new Uri("https://idp.test/ars"), idp.ArtifactResolutionAddress);
            Assert.Equal("CN=idp", idp.SigningCertificates["AB12"]);

            var sp = settings.ServiceProvider;
            Assert.Equal(new Uri("https://sp.test/"), sp.Uri);
            Assert.Equal("upn", sp.NameClaimType);
            Assert.Equal("default", sp.SecurityTokenHandlerFactoryName);
            Assert.True(sp.RequireArtifactResolution);
            Assert.Same(certificates["enc"], Assert.Single(sp.EncryptionCertificates));
            Assert.Same(certificates["enc"], sp.EncryptionCertificates.Export);
            Assert.True(sp.RequestSigning.Enabled);
            Assert.Same(certificates["sign"], sp.RequestSigning.SigningCertificate);
            Assert.Equal("http://www.w3.org/2000/09/xmldsig#rsa-sha1", sp.RequestSigning.Algorithm);
        }

        [Fact]
        public void InconsistentSigningArtifactOrExportSettingsAreRefused()
        {
            var certificates = Certificates();
            Action<string, SamlElement> refused = (message, element) =>
                Assert.Equal(message, Assert.Throws<ConfigurationErrorsException>(() => element.BuildSamlSettings(certificates)).Message);

            refused(Resources.RequestSigningEnabledButNotValid, HostSection.Load(signing: "enabled=\"true\" certificateManagerId=\"missing\""));
            refused(Resources.RequestSigningEnabledButNotValid, HostSection.Load(signing: "enabled=\"true\" certificateManagerId=\"sign\" algorithm=\"\""));
            refused(Resources.ArtifactResolutionRequiredButRequestSigningNotEnabled, HostSection.Load(artifact: "true"));
            refused(Resources.ExportCertificateNotFound, HostSection.Load(export: "missing"));
            refused(Resources.ExportCertificateNotInList, HostSection.Load(export: "sign", encryption: "<add certificateManagerId=\"gone\" />"));

            var unsigned = HostSection.Load(export: "", encryption: "").BuildSamlSettings(certificates).ServiceProvider;
            Assert.False(unsigned.RequestSigning.Enabled);
            Assert.Null(unsigned.RequestSigning.SigningCertificate);
            Assert.Null(unsigned.EncryptionCertificates.Export);
            Assert.Empty(unsigned.EncryptionCertificates);
        }

        [Fact]
        public void BindingOutsidePostAndRedirectIsRejectedOnLoad()
        {
            Assert.ThrowsAny<ConfigurationException>(() => HostSection.Load(binding: "soap"));
            Assert.Equal(new Uri("https://idp.test/sso?r=1"), HostSection.Load(binding: "REDIRECT").IdentityProvider.SingleSignOn.ServiceSettings.RedirectAddress);
        }

        [Fact]
        public void SetThenGetRoundTripsTheModel()
        {
            var element = HostSection.Load();
            var model = new Saml();
            model.IdentityProvider.SingleSignOnService = new IdPService { PostAddress = new Uri("https://idp2.test/sso"), Binding = "post" };
            model.IdentityProvider.SingleLogoutService = new IdPService { RedirectAddress = new Uri("https://idp2.test/slo"), Binding = "redirect" };
            model.IdentityProvider.SigningCertificates.Add("CD34", "CN=idp2");
            model.ServiceProvider.Uri = new Uri("https://sp2.test/");
            model.ServiceProvider.NameClaimType = "email";
            model.ServiceProvider.SecurityTokenHandlerFactoryName = "other";
            model.ServiceProvider.EncryptionCertificates.Id = "e2";
            model.ServiceProvider.EncryptionCertificates.Add(new Certificate("e2"));
            model.ServiceProvider.RequestSigning = new RequestSigning { Enabled = true, SigningCertificateId = "s2", Algorithm = "alg" };
            element.Set(model);

            var back = (Saml)element.Get();
            Assert.Equal(new Uri("https://idp2.test/sso"), back.IdentityProvider.SingleSignOnService.PostAddress);
            Assert.Null(back.IdentityProvider.SingleSignOnService.RedirectAddress);
            Assert.Equal("redirect", back.IdentityProvider.SingleLogoutService.Binding);
            Assert.Null(back.IdentityProvider.ArtifactResolutionAddress);
            Assert.Equal("CN=idp2", Assert.Single(back.IdentityProvider.SigningCertificates).Value);
            Assert.Equal(new Uri("https://sp2.test/"), back.ServiceProvider.Uri);
            Assert.Equal("email", back.ServiceProvider.NameClaimType);
            Assert.Equal("other", back.ServiceProvider.SecurityTokenHandlerFactoryName);
            Assert.Equal("e2", back.ServiceProvider.EncryptionCertificates.Id);
            Assert.Equal("e2", Assert.Single(back.ServiceProvider.EncryptionCertificates).Id);
            Assert.Equal("s2", back.ServiceProvider.RequestSigning.SigningCertificateId);
            Assert.Equal("alg", back.ServiceProvider.RequestSigning.Algorithm);

            Assert.Throws<ArgumentNullException>(() => element.Set(null));
            Assert.Throws<NullReferenceException>(() => element.Set(new RequestSigning()));
        }
    }
}
