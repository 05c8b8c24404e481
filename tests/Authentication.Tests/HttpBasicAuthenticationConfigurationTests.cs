using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obrotro.DeliveryServices.Authentication.HttpBasic.Configuration;
using Obrotro.StoreFront.Model.Authentication;
using Xunit;

namespace Authentication.Tests.HttpBasicConfiguration
{
    /// <summary>
    /// Part 019: the HTTP basic authentication section of the web application's configuration, read and
    /// written by the authentication service's model through the claims factory of its "authenticate" route.
    /// </summary>
    public class HttpBasicAuthenticationConfigurationTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "httpbasic-" + Guid.NewGuid().ToString("N") + ".config");

        private Configuration Open(string routes)
        {
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections>"
                + "<sectionGroup name='obrotro.deliveryservices'><section name='httpBasic' type='"
                + typeof(HttpBasicAuthenticationSection).AssemblyQualifiedName + "' /></sectionGroup></configSections>"
                + "<obrotro.deliveryservices><httpBasic><routeTable><routes>" + routes
                + "</routes></routeTable></httpBasic></obrotro.deliveryservices></configuration>");
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
        }

        private static HttpBasicAuthenticationSection Section(Configuration configuration)
        {
            return (HttpBasicAuthenticationSection)configuration.GetSection("obrotro.deliveryservices/httpBasic");
        }

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void AuthenticationServiceReadsAndSavesTheClaimsFactoryOfTheAuthenticateRoute()
        {
            var configuration = Open("<add name='other' url='a'><defaults><add param='claimsFactoryName' value='x' /></defaults></add>"
                + "<add name='Authenticate' url='HttpBasic/Authenticate'><defaults><add param='controller' value='HttpBasic' />"
                + "<add param='ClaimsFactoryName' value='standardClaimsFactory' /></defaults></add>");
            var service = new AuthenticationService(1, "/Obrotro/Authentication", "Auth", configuration, Guid.NewGuid(), Guid.NewGuid(), new Dictionary<string, string>());

            var settings = (HttpBasicAuthentication)service.AuthenticationSettings["httpBasic"];
            Assert.Equal("standardClaimsFactory", settings.ClaimsFactoryName);

            settings.ClaimsFactoryName = "customClaimsFactory";
            service.Save();

            var factories = XDocument.Load(path).Descendants("add").Where(a => a.Attribute("param") != null && a.Attribute("param").Value.EndsWith("actoryName"));
            Assert.Equal(new[] { "x", "customClaimsFactory" }, factories.Select(a => a.Attribute("value").Value));
        }

        [Fact]
        public void OtherSettingsOrMissingRouteOrDefaultAreRefused()
        {
            var section = Section(Open("<add name='authenticate' url='HttpBasic/Authenticate' />"));

            Assert.Throws<ArgumentNullException>(() => section.Set(null));
            Assert.Throws<NullReferenceException>(() => section.Set(new IntegratedWindowsAuthentication()));
            Assert.Throws<InvalidOperationException>(() => section.Get());
            Assert.Throws<InvalidOperationException>(() => Section(Open("<add name='start' url='s' />")).Get());
        }
    }
}
