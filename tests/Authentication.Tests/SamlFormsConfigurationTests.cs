using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CommonServiceLocator;
using Obrotro.DeliveryServices.Authentication.Saml20.Forms.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.StoreFront.Model.Authentication;
using Xunit;

namespace Authentication.Tests.SamlFormsConfiguration
{
    /// <summary>
    /// Part 023: the web application's samlForms section, read by the SAML forms startup module through
    /// its parser and edited by the authentication service's model through the defaults of its
    /// "StartSamlFormsAuthentication" route.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class SamlFormsConfigurationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ds-sf-" + Guid.NewGuid().ToString("N"));
        private readonly string file;

        public SamlFormsConfigurationTests()
        {
            Directory.CreateDirectory(folder);
            file = Path.Combine(folder, "web.config");
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            ServiceLocator.SetLocatorProvider(null);
            Directory.Delete(folder, true);
        }

        // Hands out the web application's routing settings, as its container does.
        private sealed class RoutingLocator : ServiceLocatorImplBase
        {
            private readonly RoutingSettings routing = new RoutingSettings { HostBaseUrl = "https://store.test/Obrotro/Store" };
            protected override object DoGetInstance(Type serviceType, string key) => routing;
            protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => new object[] { routing };
        }

        private Configuration Write(string routes)
        {
            File.WriteAllText(file, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='samlForms' type='" + typeof(SamlFormsSection).FullName + ", " + typeof(SamlFormsSection).Assembly.GetName().Name + "' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices><samlForms><saml><identityProvider>"
                + "<singleSignOnService binding='post' redirect='https://idp.test/sso' post='https://idp.test/sso-post' />"
                + "<singleLogoutService binding='redirect' redirect='https://idp.test/slo' post='https://idp.test/slo-post' />"
                + "<signingCertificates /></identityProvider>"
                + "<serviceProvider uri='https://sp.test/' nameClaimType='upn' requireArtifactResolution='false' securityTokenHandlerFactory='default'>"
                + "<requestSigning /><encryptionCertificates export='' /></serviceProvider></saml>"
                + "<webView><allowedReturnUrls><add hostname='receiver.test' /></allowedReturnUrls></webView>"
                + "<routeTable><routes>" + routes + "</routes></routeTable></samlForms></obrotro.deliveryservices></configuration>");
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
        }

        private const string StartRoute = "<add name='startSamlFormsAuthentication' url='SamlForms/Start'><defaults>"
            + "<add param='conversationFactory' value='Default' /><add param='ClaimsFactoryName' value='samlClaimsFactory' /></defaults></add>";

        [Fact]
        public void ParserBuildsTheSamlAndWebViewSettingsOrRefusesAMissingSection()
        {
            Write(StartRoute);
            ConfigurationUtil.ReadConfigurationFromFile(file);
            ServiceLocator.SetLocatorProvider(() => new RoutingLocator());

            var settings = new SamlFormsParser { SectionPath = null }.CreateSamlFormsSettings(new CertificateManagerBase());
            Assert.Equal(new Uri("https://idp.test/sso-post"), settings.SamlSettings.IdentityProvider.SingleSignOnService.Address);
            Assert.Equal(new Uri("https://sp.test/"), settings.SamlSettings.ServiceProvider.Uri);
            Assert.True(settings.WebViewSettings.IsValidReturnUrl("https://receiver.test/Return"));
            Assert.False(settings.WebViewSettings.IsValidReturnUrl("https://other.test/"));

            var missing = new SamlFormsParser { SectionPath = "obrotro.deliveryservices/absent" };
            var error = Assert.Throws<ConfigurationErrorsException>(() => missing.CreateSamlFormsSettings(new CertificateManagerBase()));
            Assert.Contains("obrotro.deliveryservices/absent", error.Message);
        }

        [Fact]
        public void AuthenticationServiceReadsAndSavesTheFactoriesOfTheStartRoute()
        {
            var service = new AuthenticationService(1, "/Obrotro/Authentication", "Auth", Write(StartRoute), Guid.NewGuid(), Guid.NewGuid(), new Dictionary<string, string>());

            var settings = (SamlFormsAuthentication)service.AuthenticationSettings["samlForms"];
            Assert.Equal(new[] { "Default", "samlClaimsFactory" }, new[] { settings.ConversationFactoryName, settings.ClaimsFactoryName });
            Assert.Equal(new Uri("https://sp.test/"), settings.SamlSettings.ServiceProvider.Uri);

            settings.ConversationFactoryName = "custom";
            settings.ClaimsFactoryName = "customClaims";
            service.Save();

            var values = XDocument.Load(file).Descendants("add").Where(a => a.Attribute("param") != null).Select(a => a.Attribute("value").Value);
            Assert.Equal(new[] { "custom", "customClaims" }, values);
        }

        [Fact]
        public void OtherSettingsOrMissingRouteOrDefaultAreRefused()
        {
            var section = (SamlFormsSection)Write("<add name='StartSamlFormsAuthentication' url='s'><defaults>"
                + "<add param='conversationFactoryName' value='c' /><add param='claimsFactoryName' value='cl' /></defaults></add>").GetSection("obrotro.deliveryservices/samlForms");

            Assert.Throws<ArgumentNullException>(() => section.Set(null));
            Assert.Throws<NullReferenceException>(() => section.Set(new HttpBasicAuthentication()));
            Assert.Throws<InvalidOperationException>(() => section.Get());
            Assert.Throws<InvalidOperationException>(() => section.Set(new SamlFormsAuthentication()));
        }
    }
}
