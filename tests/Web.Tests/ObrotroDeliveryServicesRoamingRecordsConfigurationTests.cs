using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obrotro.DeliveryServices.RoamingRecords.Configuration;
using Obrotro.StoreFront.Model.Roaming;
using Xunit;
using ModelTrustValue = Obrotro.StoreFront.Model.Roaming.TrustValue;
using UpdaterType = Obrotro.StoreFront.Model.Roaming.UpdaterType;
using RemoteAccessType = Obrotro.StoreFront.Model.Roaming.RemoteAccessType;

namespace Web.Tests.RoamingRecordsConfiguration
{
    /// <summary>
    /// Part 063: the web application's obrotro.deliveryservices/roamingRecords and casConfiguration sections, read into
    /// the roaming model (as the accounts service and account redirection read them) and written back from it.
    /// </summary>
    public class RoamingRecordsConfigurationTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "roaming-" + Guid.NewGuid().ToString("N") + ".config");

        private const string Gateways = "<gateways>"
            + "<gateway id='gw1' name='GW1' auth='Domain' version='Version9x' default='true'><location path='https://gw1.test/' /><gslbLocation path='https://gslb.test/' />"
            + "<secureticketauthorityurls><location path='https://sta1.test/scripts/ctxsta.dll' authorityId='STA01' staValidationEnabled='on' /></secureticketauthorityurls></gateway>"
            + "<gateway id='gw2' name='{0}'><location path='https://gw2.test/' /><gslbLocation path='https://gslb.test/' /></gateway></gateways>";

        private Configuration Open(string gatewayTwoName = "GW2")
        {
            string Section(string name, Type type) => "<section name='" + name + "' type='" + type.AssemblyQualifiedName + "' />";
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + Section("roamingRecords", typeof(RoamingRecordsSection)) + Section("casConfiguration", typeof(CasConfigurationSection))
                + "</sectionGroup></configSections><obrotro.deliveryservices>"
                + "<roamingRecords><routeTable /><commonData><add name='k' value='v' /></commonData>"
                + string.Format(Gateways, gatewayTwoName)
                + "<beacons><internal><beacon id='b1'><location path='https://in.test/' /></beacon></internal><external /></beacons>"
                + "<serviceRecords><serviceRecord serviceRef='1__Obrotro_Store' srID='s1' srName='Store' srType='Store'>"
                + "<gateways><gateway refId='gw2' default='true' /><gateway refId='missing' /></gateways>"
                + "<optimalGateways><optimalGateway refId='gw1' /></optimalGateways><beacons><internal /><external /></beacons></serviceRecord></serviceRecords>"
                + "<accounts><account id='a1' name='Store' updaterType='Obrotro' remoteAccessType='StoresOnly'>"
                + "<annotatedServices><annotatedServiceRecord serviceRef='1__Obrotro_Store'><metadata><plugins><plugin name='p1' /></plugins>"
                + "<trustSettings><trustSetting name='t1' value='Ask' /></trustSettings><properties><property name='n' value='x' /></properties>"
                + "</metadata></annotatedServiceRecord></annotatedServices><metadata><plugins /></metadata></account></accounts>"
                + "<accountRedirection redirectUrl='https://redirect.test/'><ftuRedirects /><userAgentsRedirect /></accountRedirection></roamingRecords>"
                + "<casConfiguration customerId='c1' instanceId='i1' name='cas' />"
                + "</obrotro.deliveryservices></configuration>");
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
        }

        public void Dispose() => File.Delete(path);

        [Fact]
        public void RoamingSectionReadsTheModelAndLinksGatewayReferences()
        {
            var section = (RoamingRecordsSection)Open().GetSection("obrotro.deliveryservices/roamingRecords");
            var roaming = (Roaming)section.Get();

            Assert.Equal("roamingRecords", section.SectionName);
            var gw1 = roaming.Gateways[0];
            Assert.Equal(new object[] { "gw1", "GW1", GatewayLogonType.Domain, GatewayVersion.Version9x, true, "https://gw1.test/" },
                new object[] { gw1.Id, gw1.Name, gw1.Logon, gw1.Version, gw1.Default, gw1.Location.AbsoluteUri });
            var sta = gw1.SecureTicketAuthorityUrls.Single();
            Assert.Equal(new object[] { "STA01", "https://sta1.test/scripts/ctxsta.dll", true }, new object[] { sta.AuthorityId, sta.StaUrl, sta.StaValidationEnabled });
            var record = roaming.ServiceRecords.Single();
            Assert.Same(roaming.Gateways[1], record.Gateways[0].Gateway);
            Assert.Null(record.Gateways[1].Gateway);
            Assert.Same(gw1, record.OptimalGateways.Single().Gateway);
            Assert.Equal("https://in.test/", roaming.Beacons.Internal.Single().Path);
            var account = roaming.Accounts.Single();
            Assert.Equal(new object[] { UpdaterType.Obrotro, RemoteAccessType.StoresOnly }, new object[] { account.UpdaterType, account.RemoteAccessType });
            var metadata = account.AnnotatedServiceRecords.Single().Metadata;
            Assert.Equal(new object[] { "p1", ModelTrustValue.Ask, "x" }, new object[] { metadata.Plugins.Single(), metadata.TrustSettings["t1"], metadata.Properties["n"] });
            Assert.Equal("v", roaming.CommonData.Single().Value);
            Assert.Equal("https://redirect.test/", roaming.AccountRedirection.RedirectUrl.AbsoluteUri);
        }

        [Fact]
        public void RoamingSectionSavesTheModel()
        {
            var configuration = Open();
            var section = (RoamingRecordsSection)configuration.GetSection("obrotro.deliveryservices/roamingRecords");
            var roaming = (Roaming)section.Get();
            roaming.Gateways.RemoveAt(1);
            roaming.Gateways[0].Name = "Renamed";
            roaming.Gateways[0].SecureTicketAuthorityUrls[0].StaValidationEnabled = false;
            roaming.Accounts[0].AnnotatedServiceRecords[0].Metadata.TrustSettings["t1"] = ModelTrustValue.Yes;
            section.Set(roaming);
            configuration.Save();

            var saved = XDocument.Load(path).Root.Element("obrotro.deliveryservices").Element("roamingRecords");
            var gateway = saved.Element("gateways").Elements("gateway").Single();
            Assert.Equal("Renamed", gateway.Attribute("name").Value);
            Assert.Equal("off", gateway.Element("secureticketauthorityurls").Element("location").Attribute("staValidationEnabled").Value);
            Assert.Equal("Yes", saved.Descendants("trustSetting").Single().Attribute("value").Value);
            Assert.Equal(new[] { "gw2", "missing" }, saved.Element("serviceRecords").Element("serviceRecord").Element("gateways").Elements("gateway").Select(g => g.Attribute("refId").Value));
            Assert.Equal("https://redirect.test/", saved.Element("accountRedirection").Attribute("redirectUrl").Value);
        }

        [Fact]
        public void RepeatedGatewayNameFailsValidation()
        {
            // Mono does not run a collection property's validator when it reads the file, so the validator is called here.
            var gateways = ((RoamingRecordsSection)Open(gatewayTwoName: "GW1").GetSection("obrotro.deliveryservices/roamingRecords")).Gateways;
            var validator = new GatewayCollectionValidator();

            Assert.True(validator.CanValidate(gateways.GetType()));
            Assert.Contains("GW1", Assert.Throws<ConfigurationErrorsException>(() => validator.Validate(gateways)).Message);
            validator.Validate(((RoamingRecordsSection)Open().GetSection("obrotro.deliveryservices/roamingRecords")).Gateways);
        }

        [Fact]
        public void CasSectionReadsAndWritesTheCloudConnectorSettings()
        {
            var configuration = Open();
            var section = (CasConfigurationSection)configuration.GetSection("obrotro.deliveryservices/casConfiguration");
            var cas = (CasConfiguration)section.Get();
            Assert.Equal(new[] { "c1", "i1", "cas" }, new[] { cas.CustomerId, cas.InstanceId, cas.Name });

            cas.CwsServiceKey = "key";
            section.Set(cas);
            configuration.Save();
            var saved = XDocument.Load(path).Root.Element("obrotro.deliveryservices").Element("casConfiguration");
            Assert.Equal(new[] { "c1", "key" }, new[] { saved.Attribute("customerId").Value, saved.Attribute("cwsServiceKey").Value });
            Assert.Throws<NullReferenceException>(() => section.Set(new Roaming()));
        }
    }
}
