using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obrotro.DeliveryServices.Authentication.Explicit.Configuration;
using Obrotro.StoreFront.Model.Authentication;
using Xunit;

namespace Authentication.Tests.ExplicitConfiguration
{
    /// <summary>
    /// Part 136: the explicit (forms) authentication section of the web application's configuration, read and
    /// written by the authentication service's model through the three factory defaults of its
    /// "StartExplicitAuthentication" route.
    /// </summary>
    public class ExplicitAuthenticationConfigurationTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "explicit-" + Guid.NewGuid().ToString("N") + ".config");

        private Configuration Open(string routes)
        {
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections>"
                + "<sectionGroup name='obrotro.deliveryservices'><section name='explicitForms' type='"
                + typeof(ExplicitAuthenticationSection).AssemblyQualifiedName + "' /></sectionGroup></configSections>"
                + "<obrotro.deliveryservices><explicitForms><routeTable><routes>" + routes
                + "</routes></routeTable></explicitForms></obrotro.deliveryservices></configuration>");
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
        }

        private ExplicitAuthenticationSection Section(string routes)
        {
            return (ExplicitAuthenticationSection)Open(routes).GetSection("obrotro.deliveryservices/explicitForms");
        }

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void AuthenticationServiceReadsAndSavesTheFactoriesOfTheStartRoute()
        {
            var configuration = Open("<add name='other' url='a'><defaults><add param='claimsFactoryName' value='x' /></defaults></add>"
                + "<add name='startExplicitAuthentication' url='ExplicitAuth/Start'><defaults><add param='controller' value='ExplicitAuth' />"
                + "<add param='accountManagerFactoryName' value='am' /><add param='conversationFactory' value='Default' />"
                + "<add param='ClaimsFactoryName' value='standardClaimsFactory' /></defaults></add>");
            var service = new AuthenticationService(1, "/Obrotro/Authentication", "Auth", configuration, Guid.NewGuid(), Guid.NewGuid(), new Dictionary<string, string>());

            var settings = service.AuthenticationSettings.GetAuthenticationSetting<ExplicitAuthentication>();
            Assert.Same(settings, service.AuthenticationSettings["explicitForms"]);
            Assert.Equal(new[] { "am", "Default", "standardClaimsFactory" },
                new[] { settings.AccountManagerFactoryName, settings.ConversationFactoryName, settings.ClaimsFactoryName });

            settings.AccountManagerFactoryName = "selfService";
            settings.ConversationFactoryName = "custom";
            settings.ClaimsFactoryName = "customClaims";
            service.Save();

            var values = XDocument.Load(path).Descendants("add").Where(a => a.Attribute("param") != null && a.Attribute("param").Value.Contains("actory"));
            Assert.Equal(new[] { "x", "selfService", "custom", "customClaims" }, values.Select(a => a.Attribute("value").Value));
        }

        [Fact]
        public void OtherSettingsOrMissingRouteOrDefaultAreRefused()
        {
            var section = Section("<add name='StartExplicitAuthentication' url='s'><defaults><add param='accountManagerFactoryName' value='am' />"
                + "<add param='conversationFactoryName' value='c' /><add param='claimsFactoryName' value='cl' /></defaults></add>");

            Assert.Throws<ArgumentNullException>(() => section.Set(null));
            Assert.Throws<NullReferenceException>(() => section.Set(new HttpBasicAuthentication()));
            Assert.Throws<InvalidOperationException>(() => section.Get());
            Assert.Throws<InvalidOperationException>(() => Section("<add name='authenticate' url='a' />").Get());
        }
    }
}
