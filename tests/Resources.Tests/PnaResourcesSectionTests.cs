using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Configuration;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Xunit;

namespace Resources.Tests
{
    public class PnaResourcesSectionTests
    {
        private sealed class OtherConfig : IConfigObject
        {
        }

        // The section as the PNA resources parser (271) reads it from the web application's configuration.
        private static PnaResourcesSection Load(string attributes, string trusts = "")
        {
            string path = Path.Combine(Path.GetTempPath(), "pnares-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='pnaProtocolResources' type='" + typeof(PnaResourcesSection).AssemblyQualifiedName + "' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices><pnaProtocolResources " + attributes + ">" + trusts
                + "<routeTable><routes /></routeTable></pnaProtocolResources></obrotro.deliveryservices></configuration>");
            try
            {
                ConfigurationUtil.ReadConfigurationFromFile(path);
                return (PnaResourcesSection)ConfigurationUtil.GetSection("obrotro.deliveryservices/pnaProtocolResources");
            }
            finally
            {
                ConfigurationUtil.OverrideConfiguration = null;
                File.Delete(path);
            }
        }

        [Fact]
        public void Get_MapsSectionToPnaModel()
        {
            var section = Load("changePasswordAllowed='ExpiredOnly' changePasswordMethod='Proxy' logonMethod='smartcard_sson' kerberosEnabled='true'"
                + " changePasswordUrl='https://host/cp'",
                "<accessConditionsTrusts headerValiditySeconds='60'><add serverName='gw1' certificateId='7' /><add serverName='gw2' certificateId='8' /></accessConditionsTrusts>");

            var pna = (Pna)section.Get();

            Assert.Equal(ChangePasswordAllowedValue.ExpiredOnly, section.GetChangePasswordAllowedValue());
            Assert.Equal(ChangePasswordMethodValue.Proxy, section.GetChangePasswordMethodValue());
            Assert.Equal("pnaProtocolResources", section.SectionName);
            Assert.True(pna.IsEnabled && pna.KerberosEnabled);
            Assert.Equal(LogonMethod.Smartcard_SSON, pna.LogonMethod);
            Assert.Equal("https://host/cp", pna.ChangePasswordUrl);
            Assert.Equal(60, pna.AccessConditionsTrustSettings.HeaderValidityPeriod);
            Assert.Equal(new[] { "gw1:7", "gw2:8" }, pna.AccessConditionsTrustSettings.AccessConditionsTrusts.Select(t => t.ServerName + ":" + t.CertificateId));
        }

        [Fact]
        public void Set_ReplacesSettingsFromPnaOnly()
        {
            var section = Load("", "<accessConditionsTrusts><add serverName='old' certificateId='1' /></accessConditionsTrusts>");
            var pna = new Pna { ChangePasswordAllowed = "ExpiredOnly", ChangePasswordMethod = "DirectWithFallback", ChangePasswordUrl = "", LogonMethod = LogonMethod.SSON };
            pna.AccessConditionsTrustSettings.HeaderValidityPeriod = 30;
            pna.AccessConditionsTrustSettings.AccessConditionsTrusts.Add(new AccessConditionsTrust("gw", "2"));

            section.Set(pna);

            Assert.Equal(ChangePasswordMethodValue.DirectWithFallback, section.GetChangePasswordMethodValue());
            Assert.Null(section.ChangePasswordUrl);
            Assert.Equal(LogonMethodValue.sson, section.LogonMethod);
            Assert.Equal(30, section.AccessConditionsTrusts.HeaderValiditySeconds);
            Assert.Equal("2", section.AccessConditionsTrusts.Entries().Single().CertificateId);
            Assert.Equal("2", section.AccessConditionsTrusts["gw"].CertificateId);
            Assert.Throws<ArgumentNullException>(() => section.Set(null));
            Assert.Throws<NullReferenceException>(() => section.Set(new OtherConfig()));
        }

        [Fact]
        public void Load_RejectsUnknownChangePasswordValueAndBadUrl()
        {
            Assert.Equal(ChangePasswordAllowedValue.Never, Load("").GetChangePasswordAllowedValue());
            Assert.ThrowsAny<ConfigurationException>(() => Load("changePasswordAllowed='expiredonly'").ChangePasswordAllowed);
            Assert.ThrowsAny<ConfigurationException>(() => Load("changePasswordUrl='ftp://host/cp'").ChangePasswordUrl);
        }
    }
}
