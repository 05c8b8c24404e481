using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obrotro.DeliveryServices.Authentication.IntegratedWindows.Configuration;
using Obrotro.StoreFront.Model.Authentication;
using Xunit;

namespace Authentication.Tests.IntegratedWindowsConfiguration
{
    /// <summary>
    /// Part 111: the integrated Windows authentication section of the web application's configuration, read and
    /// written by the authentication service's model through the claims factory of its "authenticate" route.
    /// </summary>
    public class IntegratedWindowsAuthenticationConfigurationTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "integratedwindows-" + Guid.NewGuid().ToString("N") + ".config");

        private Configuration Open(string routes)
        {
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections>"
                + "<sectionGroup name='obrotro.deliveryservices'><section name='integratedWindows' type='"
                + typeof(IntegratedAuthenticationSection).AssemblyQualifiedName + "' /></sectionGroup></configSections>"
                + "<obrotro.deliveryservices><integratedWindows><routeTable><routes>" + routes
                + "</routes></routeTable></integratedWindows></obrotro.deliveryservices></configuration>");
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
        }

        private IntegratedAuthenticationSection Section(string routes)
        {
            return (IntegratedAuthenticationSection)Open(routes).GetSection("obrotro.deliveryservices/integratedWindows");
        }

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void AuthenticationServiceReadsAndSavesTheClaimsFactoryOfTheAuthenticateRoute()
        {
            var configuration = Open("<add name='other' url='a'><defaults><add param='claimsFactoryName' value='x' /></defaults></add>"
                + "<add name='Authenticate' url='IntegratedWindows/Authenticate'><defaults><add param='controller' value='IntegratedWindows' />"
                + "<add param='ClaimsFactoryName' value='standardClaimsFactory' /></defaults></add>");
            var service = new AuthenticationService(1, "/Obrotro/Authentication", "Auth", configuration, Guid.NewGuid(), Guid.NewGuid(), new Dictionary<string, string>());

            var settings = (IntegratedWindowsAuthentication)service.AuthenticationSettings["integratedWindows"];
            Assert.Equal("standardClaimsFactory", settings.ClaimsFactoryName);

            settings.ClaimsFactoryName = "customClaimsFactory";
            service.Save();

            var factories = XDocument.Load(path).Descendants("add").Where(a => a.Attribute("param") != null && a.Attribute("param").Value.EndsWith("actoryName"));
            Assert.Equal(new[] { "x", "customClaimsFactory" }, factories.Select(a => a.Attribute("value").Value));
        }

        [Fact]
        public void OtherSettingsOrMissingRouteOrDefaultAreRefused()
        {
            var section = Section("<add name='authenticate' url='IntegratedWindows/Authenticate' />");

            Assert.Throws<ArgumentNullException>(() => section.Set(null));
            Assert.Throws<NullReferenceException>(() => section.Set(new HttpBasicAuthentication()));
            Assert.Throws<InvalidOperationException>(() => section.Get());
            Assert.Throws<InvalidOperationException>(() => Section("<add name='start' url='s' />").Get());
        }
    }
}
