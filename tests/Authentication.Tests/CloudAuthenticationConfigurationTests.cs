using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CommonServiceLocator;
using Microsoft.Win32;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration.Model;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.StoreFront.Model.Authentication;
using Xunit;

namespace Authentication.Tests.CloudAuthenticationConfiguration
{
    /// <summary>
    /// Part 242: the web application's cloudForms section, read by the cloud forms startup module through
    /// its parser and edited by the authentication service's model; and the service trust settings read
    /// from the platform registry.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class CloudAuthenticationConfigurationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ds-cf-" + Guid.NewGuid().ToString("N"));
        private readonly string file;

        public CloudAuthenticationConfigurationTests()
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

        private const string StartRoute = "<add name='startCloudFormsAuthentication' url='CloudForms/Start'><defaults>"
            + "<add param='conversationFactory' value='Default' /><add param='ClaimsFactoryName' value='cloudClaims' /></defaults></add>";

        private Configuration Write(string method, string discovery = "https://auth.test/.well-known/openid-configuration", string routes = StartRoute)
        {
            var type = typeof(CloudAuthenticationSection);
            File.WriteAllText(file, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='cloudForms' type='" + type.FullName + ", " + type.Assembly.GetName().Name + "' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices><cloudForms authMethod='" + method + "'>"
                + "<identityService url='https://identity.test/' ticketingUrl='https://ticketing.test/' />"
                + "<twoFactor enabled='true' waitForReissue='00:01:30' testMode='true' />"
                + "<saml><identityProvider>"
                + "<singleSignOnService binding='post' redirect='https://idp.test/sso' post='https://idp.test/sso-post' />"
                + "<singleLogoutService binding='redirect' redirect='https://idp.test/slo' post='https://idp.test/slo-post' />"
                + "<signingCertificates /></identityProvider>"
                + "<serviceProvider uri='https://sp.test/' nameClaimType='upn' requireArtifactResolution='false' securityTokenHandlerFactory='default'>"
                + "<requestSigning /><encryptionCertificates export='' /></serviceProvider></saml>"
                + "<oidc discovery='" + discovery + "' authDomain='tenant'><client id='app' secret='s3' /></oidc>"
                + "<webView><allowedReturnUrls><add hostname='receiver.test' /></allowedReturnUrls></webView>"
                + "<routeTable><routes>" + routes + "</routes></routeTable></cloudForms></obrotro.deliveryservices></configuration>");
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
        }

        private CloudAuthenticationSettings Parse(string method, string discovery)
        {
            Write(method, discovery);
            ConfigurationUtil.ReadConfigurationFromFile(file);
            return new CloudAuthenticationSettingsParser(null).CreateCloudAuthenticationSettings(new CertificateManagerBase());
        }

        [Fact]
        public void ParserBuildsTheSettingsOfTheConfiguredMethodOrRefusesAMissingSection()
        {
            ServiceLocator.SetLocatorProvider(() => new RoutingLocator());

            var saml = Parse("SAML", "https://auth.test/.well-known/openid-configuration");
            Assert.True(saml.IsSaml());
            Assert.Equal(new Uri("https://idp.test/sso-post"), saml.Saml.IdentityProvider.SingleSignOnService.Address);
            Assert.Equal("https://identity.test/", saml.IdentityService.Location);
            Assert.Equal(TimeSpan.FromSeconds(90), saml.TwoFactor.ReissueWaitTime);
            Assert.True(saml.Athena.IsValid);
            Assert.True(saml.WebViewSettings.IsValidReturnUrl("https://receiver.test/Return"));

            // Other methods build no SAML settings; an http discovery address loads but is not valid.
            var athena = Parse("athena", "http://auth.test/discovery");
            Assert.True(athena.IsAthena());
            Assert.Null(athena.Saml);
            Assert.Equal("app", athena.Athena.ClientSettings.Id);
            Assert.False(athena.Athena.IsValid);

            Assert.Throws<ConfigurationErrorsException>(() => new CloudAuthenticationSettingsParser("obrotro.deliveryservices/absent").CreateCloudAuthenticationSettings(new CertificateManagerBase()));
        }

        [Fact]
        public void AuthenticationServiceReadsAndSavesTheCloudSettingsAlsoFromAClone()
        {
            var service = new AuthenticationService(1, "/Obrotro/Authentication", "Auth", Write("usernamePassword"), Guid.NewGuid(), Guid.NewGuid(), new Dictionary<string, string>());

            var settings = (CloudAuthenticationModel)service.AuthenticationSettings["cloudForms"];
            Assert.Equal(new[] { "Default", "cloudClaims" }, new[] { settings.ConversationFactoryName, settings.ClaimsFactoryName });
            Assert.Equal("tenant", settings.Athena.AuthDomain);
            Assert.Equal(new[] { "receiver.test" }, settings.WebView.AllowedReturnUrls.Select(u => u.AllowedUrl));

            var clone = (AuthenticationService)service.Clone();
            var cloned = (CloudAuthenticationModel)clone.AuthenticationSettings["cloudForms"];
            cloned.AuthenticationMethod = "athena";
            cloned.ClaimsFactoryName = "customClaims";
            cloned.TwoFactor.Enabled = false;
            clone.Save();

            var section = XDocument.Load(file).Descendants("cloudForms").Single();
            Assert.Equal("athena", section.Attribute("authMethod").Value);
            Assert.False(bool.Parse(section.Element("twoFactor").Attribute("enabled").Value));
            Assert.Equal(new[] { "Default", "customClaims" }, section.Descendants("add").Where(a => a.Attribute("param") != null).Select(a => a.Attribute("value").Value));
            Assert.Equal("receiver.test", section.Element("webView").Descendants("add").Single().Attribute("hostname").Value);
        }

        [Fact]
        public void OtherSettingsOrMissingRouteOrDefaultAreRefused()
        {
            var section = (CloudAuthenticationSection)Write("usernamePassword", routes: "<add name='StartCloudFormsAuthentication' url='c'><defaults>"
                + "<add param='conversationFactoryName' value='c' /><add param='claimsFactoryName' value='cl' /></defaults></add>").GetSection("obrotro.deliveryservices/cloudForms");

            Assert.Throws<ArgumentNullException>(() => section.Set(null));
            Assert.Throws<NullReferenceException>(() => section.Set(new HttpBasicAuthentication()));
            Assert.Throws<InvalidOperationException>(() => section.Get());
            Assert.Throws<InvalidOperationException>(() => section.Set(new CloudAuthenticationModel()));
        }

        [Fact]
        public void TrustSettingsComeFromThePlatformKeyWhichMarksACloudDeployment()
        {
            const string path = @"SOFTWARE\Obrotro\Config";
            Registry.LocalMachine.DeleteSubKeyTree(path, false);
            try
            {
                Assert.False(TrustSettingsFactory.Create().IsCloudDeployment);

                using (var key = Registry.LocalMachine.CreateSubKey(path))
                {
                    key.SetValue("TenantId", "t1");
                    key.SetValue("PrivateKey", "signing");
                    key.SetValue("TwilioTestPhoneNumber", "+100");
                }
                var settings = TrustSettingsFactory.Create();
                Assert.True(settings.IsCloudDeployment);
                Assert.Equal(new[] { "t1", "signing", "+100" }, new[] { settings.TenantId, settings.ServiceCredentials.SigningKey, settings.TwilioTestCredentials.PhoneNumber });
                Assert.Null(settings.TwilioCredentials.PhoneNumber);
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(path, false);
            }
        }
    }
}
