using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obrotro.DeliveryServices.Authentication.Certificate.Configuration;
using Obrotro.StoreFront.Model.Authentication;
using Xunit;

namespace Authentication.Tests.CertificateConfiguration
{
    /// <summary>
    /// Part 134: the certificate authentication section of the web application's configuration, read and
    /// written by the authentication service's model through the claims factory of its "authenticate" route.
    /// </summary>
    public class CertificateAuthenticationConfigurationTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "certificate-" + Guid.NewGuid().ToString("N") + ".config");

        private Configuration Open(string routes)
        {
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections>"
                + "<sectionGroup name='obrotro.deliveryservices'><section name='certificate' type='"
                + typeof(CertificateAuthenticationSection).AssemblyQualifiedName + "' /></sectionGroup></configSections>"
                + "<obrotro.deliveryservices><certificate><routeTable><routes>" + routes
                + "</routes></routeTable></certificate></obrotro.deliveryservices></configuration>");
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
        }

        private CertificateAuthenticationSection Section(string routes)
        {
            return (CertificateAuthenticationSection)Open(routes).GetSection("obrotro.deliveryservices/certificate");
        }

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void AuthenticationServiceReadsAndSavesTheClaimsFactoryOfTheAuthenticateRoute()
        {
            var configuration = Open("<add name='other' url='a'><defaults><add param='claimsFactoryName' value='x' /></defaults></add>"
                + "<add name='Authenticate' url='Certificate/Authenticate'><defaults><add param='controller' value='CertificateAuthentication' />"
                + "<add param='ClaimsFactoryName' value='standardClaimsFactory' /></defaults></add>");
            var service = new AuthenticationService(1, "/Obrotro/Authentication", "Auth", configuration, Guid.NewGuid(), Guid.NewGuid(), new Dictionary<string, string>());

            var settings = (CertificateAuthentication)service.AuthenticationSettings["certificate"];
            Assert.Equal("standardClaimsFactory", settings.ClaimsFactoryName);

            settings.ClaimsFactoryName = "customClaimsFactory";
            service.Save();

            var factories = XDocument.Load(path).Descendants("add").Where(a => a.Attribute("param") != null && a.Attribute("param").Value.EndsWith("actoryName"));
            Assert.Equal(new[] { "x", "customClaimsFactory" }, factories.Select(a => a.Attribute("value").Value));
        }

        [Fact]
        public void OtherSettingsOrMissingRouteOrDefaultAreRefused()
        {
            var section = Section("<add name='authenticate' url='Certificate/Authenticate' />");

            Assert.Throws<ArgumentNullException>(() => section.Set(null));
            Assert.Throws<NullReferenceException>(() => section.Set(new HttpBasicAuthentication()));
            Assert.Throws<InvalidOperationException>(() => section.Get());
            Assert.Throws<InvalidOperationException>(() => Section("<add name='start' url='s' />").Get());
        }
    }
}
