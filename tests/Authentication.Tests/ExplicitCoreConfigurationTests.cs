using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.StoreFront.Model.Authentication;
using Xunit;

namespace Authentication.Tests.ExplicitCoreConfiguration
{
    /// <summary>
    /// Part 098: the explicit sign-in section ("obrotro.deliveryservices/explicitBL") of the web application's configuration,
    /// read at run time through ExplicitSettingsParser and by the authentication service's model, and the JSON sign-in route section.
    /// </summary>
    public class ExplicitCoreConfigurationTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "explicitcore-" + Guid.NewGuid().ToString("N") + ".config");

        private Configuration Open(string explicitBL, string extra = "")
        {
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='explicitBL' type='" + typeof(ExplicitSectionHandler).AssemblyQualifiedName + "' />"
                + "<section name='explicitJson' type='Obrotro.DeliveryServices.Authentication.Explicit.Core.Configuration.ExplicitJsonRouteSection, "
                + typeof(ExplicitSectionHandler).Assembly.GetName().Name + "' /></sectionGroup></configSections>"
                + "<obrotro.deliveryservices>" + explicitBL + extra + "</obrotro.deliveryservices></configuration>");
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
        }

        private ExplicitSettings Parse(string explicitBL, string extra = "")
        {
            ConfigurationUtil.OverrideConfiguration = Open(explicitBL, extra);
            return new ExplicitSettingsParser().CreateExplicitSettings();
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(path);
        }

        [Fact]
        public void ParserBuildsRuntimeSettingsWithTheDefaultDomainFirst()
        {
            var settings = Parse("<explicitBL authenticator='ad' allowUserPasswordChange='always' showPasswordExpiryWarning='custom' passwordExpiryWarningPeriod='5'>"
                + "<domainSelection default='A'><add domain='b' /><add domain='A' /><add domain='c' /></domainSelection>"
                + "<accountPolicy allowUnlockAccount='true' allowResetPassword='true' /></explicitBL>");

            Assert.Equal("ad", settings.AuthenticatorName);
            Assert.Equal(new[] { "A", "b", "c" }, settings.Domains);
            Assert.Equal("A", settings.DefaultDomain);
            Assert.Equal(PasswordExpiryWarningValue.Custom, settings.ShowPasswordExpiryWarning);
            Assert.Equal(5, settings.PasswordExpiryWarningPeriod);
            Assert.True(settings.AccountManagementPolicy.ResetPasswordAllowed);
            Assert.True(settings.AccountManagementPolicy.UnlockAccountAllowed);
        }

        [Fact]
        public void PasswordChangeOtherThanAlwaysTurnsOffExpiryWarningAndReset()
        {
            var settings = Parse("<explicitBL allowUserPasswordChange='ExpiredOnly' showPasswordExpiryWarning='Windows'>"
                + "<accountPolicy allowUnlockAccount='false' allowResetPassword='true' /></explicitBL>");

            Assert.Equal(AllowPasswordChangeValue.ExpiredOnly, settings.AllowUserPasswordChange);
            Assert.Equal(PasswordExpiryWarningValue.Never, settings.ShowPasswordExpiryWarning);
            Assert.False(settings.AccountManagementPolicy.ResetPasswordAllowed);
            Assert.Empty(settings.Domains);
            Assert.Null(settings.DefaultDomain);
        }

        [Fact]
        public void UnlistedDefaultDuplicateDomainOrMissingSectionIsRefused()
        {
            var unlisted = Assert.Throws<ConfigurationErrorsException>(() => Parse("<explicitBL><domainSelection default='x'><add domain='a' /></domainSelection></explicitBL>"));
            Assert.Contains("default domain", unlisted.Message);
            var duplicate = Assert.Throws<ConfigurationErrorsException>(() => Parse("<explicitBL><domainSelection default='a'><add domain='Corp' /><add domain='corp' /></domainSelection></explicitBL>"));
            Assert.Contains("'corp'", duplicate.Message);
            ConfigurationUtil.OverrideConfiguration = Open("");
            var missing = Assert.Throws<ConfigurationErrorsException>(() => new ExplicitSettingsParser("obrotro.deliveryservices/other").CreateExplicitSettings());
            Assert.Contains("obrotro.deliveryservices/other", missing.Message);
        }

        [Fact]
        public void AuthenticationServiceReadsAndSavesTheExplicitSettings()
        {
            var configuration = Open("<explicitBL authenticator='ad' allowUserPasswordChange='ExpiredOnly'><domainSelection default='a'><add domain='a' /></domainSelection>"
                + "<accountPolicy allowUnlockAccount='true' allowResetPassword='false' /></explicitBL>");
            var service = new AuthenticationService(1, "/Obrotro/Authentication", "Auth", configuration, Guid.NewGuid(), Guid.NewGuid(), new Dictionary<string, string>());

            var settings = (ExplicitBL)service.AuthenticationSettings["explicitBL"];
            Assert.Equal(PasswordChange.ExpiredOnly, settings.AllowUserPasswordChange);
            Assert.Equal(new[] { "a" }, settings.DomainSelection);
            Assert.True(settings.AccountManagementPolicy.AllowUnlockAccount);

            settings.AllowUserPasswordChange = PasswordChange.Always;
            settings.DomainSelection = new DomainSelection { "b", "c" };
            settings.DomainSelection.DefaultDomain = "c";
            settings.AccountManagementPolicy.AllowResetPassword = true;
            service.Save();

            var saved = XDocument.Load(path).Descendants("explicitBL").Single();
            Assert.Equal("Always", (string)saved.Attribute("allowUserPasswordChange"));
            Assert.Equal(new[] { "b", "c" }, saved.Element("domainSelection").Elements("add").Select(e => (string)e.Attribute("domain")));
            Assert.True((bool)saved.Element("accountPolicy").Attribute("allowResetPassword"));
            // Mono writes no attribute of a collection element itself (domainSelection's "default"), so that one is checked in memory.
            var section = (ExplicitSectionHandler)Open("<explicitBL />").GetSection("obrotro.deliveryservices/explicitBL");
            section.Set(settings);
            Assert.Equal("c", ((ExplicitBL)section.Get()).DomainSelection.DefaultDomain);
            Assert.Throws<NullReferenceException>(() => section.Set(new HttpBasicAuthentication()));
        }

        [Fact]
        public void RoutingFindsTheJsonSignInRouteTable()
        {
            ConfigurationUtil.OverrideConfiguration = Open("", "<explicitJson><routeTable><routes><add name='explicitJson' url='ExplicitAuth/{action}' /></routes></routeTable></explicitJson>");

            var table = RouteTableHelper.GetAllRouteTableElements().Single();
            Assert.Equal("explicitJson", table.Routes.Cast<RouteElement>().Single().Name);
        }
    }
}
