using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ServiceRecords.Configuration;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;
using Obrotro.StoreFront.Model.Store;
using Xunit;

namespace Web.Tests.ServiceRecordsConfiguration
{
    /// <summary>
    /// Part 227: the store's discovery section (obrotro.deliveryservices/discovery), which the store service's model
    /// reads and saves, and the service record types it holds.
    /// </summary>
    public class ObrotroDeliveryServicesServiceRecordsConfigurationTests : IDisposable
    {
        private const string Ns = "http://www.obrotro.com/ServiceRecord";
        private readonly string path = Path.Combine(Path.GetTempPath(), "discovery-" + Guid.NewGuid().ToString("N") + ".config");

        private Configuration Open(string record)
        {
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='discovery' type='" + typeof(DiscoverySection).AssemblyQualifiedName + "' /></sectionGroup></configSections>"
                + "<obrotro.deliveryservices><discovery storeendpoint='https://sf.example.com/Obrotro/Store/discovery' "
                + "authendpoint='https://sf.example.com/Obrotro/Store/auth' serviceRecord='" + System.Security.SecurityElement.Escape(record) + "' />"
                + "</obrotro.deliveryservices></configuration>");
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
        }

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void StoreServiceReadsAndSavesTheServiceRecord()
        {
            var service = new StoreService(1, "/Obrotro/Store", "Store", Open("<Service xmlns='" + Ns + "'><SRID>1</SRID></Service>"),
                Guid.NewGuid(), Guid.NewGuid(), new Dictionary<string, string>());

            Assert.Equal("https://sf.example.com/Obrotro/Store/auth", service.DiscoveryService.AuthenticationEndpoint);
            var read = (serviceListType)new XmlSerializer(typeof(serviceListType)).Deserialize(new XmlNodeReader(service.DiscoveryService.ServiceRecord));
            Assert.Equal("1", read.SRID);

            service.DiscoveryService.ServiceRecord.LoadXml(XmlFormatter<serviceListType>.Format(new serviceListType { SRID = "2" }));
            service.Save();

            var saved = XDocument.Load(path).Descendants("discovery").Single();
            Assert.Equal("2", XDocument.Parse(saved.Attribute("serviceRecord").Value).Root.Element(XName.Get("SRID", Ns)).Value);
            Assert.Equal("https://sf.example.com/Obrotro/Store/discovery", saved.Attribute("storeendpoint").Value);
        }

        [Fact]
        public void EmptyRecordGivesAnEmptyDocumentAndSetRefusesOtherObjects()
        {
            var section = (DiscoverySection)Open("").GetSection("obrotro.deliveryservices/discovery");

            Assert.Null(((DiscoveryService)section.Get()).ServiceRecord.DocumentElement);
            Assert.Throws<ArgumentNullException>(() => section.Set(null));
            Assert.Throws<NullReferenceException>(() => section.Set(new Obrotro.StoreFront.Model.ReceiverForWeb.DiscoveryService()));
        }

        [Theory]
        [InlineData(authType.SmartCard, authType.None, authType.GatewayKnows)]
        [InlineData(authType.SmartCard, authType.SmartCard, authType.GatewayKnows)]
        [InlineData(authType.SmartCard, authType.DomainAndRSA, authType.DomainAndRSA)]
        [InlineData(authType.RSA, authType.SmartCard, authType.RSA)]
        public void GatewayAuthTypeReplacesSmartCardByItsFallback(authType primary, authType fallback, authType expected)
        {
            Assert.Equal(expected, DiscoveryDtoUtilities.GetGatewayAuthType(primary, fallback));
        }

        [Fact]
        public void GatewayAuthTypeRefusesUndefinedValues()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => DiscoveryDtoUtilities.GetGatewayAuthType(authType.SmartCard, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => DiscoveryDtoUtilities.GetGatewayAuthType(0, authType.Domain));
        }

        [Fact]
        public void ServiceRecordLeavesOutEmptyListsAndReadsBack()
        {
            var xml = XmlFormatter<Services>.Format(new Services
            {
                Service = new[]
                {
                    new serviceListType
                    {
                        SRID = "1",
                        LocalisedServiceDescriptions = new localisedStringType[0],
                        Gateways = new[] { new gatewayType { Name = "gw", Location = "https://gw.example.com/", Auth = authType.Domain, Edition = editionType.Standard, RewriteMode = rewriteModeType.NONE } },
                        Beacons = new beaconListType { Internal = new[] { "https://sf.example.com/" }, External = new string[0] },
                    },
                    new serviceListType { SRID = "2", Beacons = new beaconListType() },
                },
            });

            var root = XDocument.Parse(xml).Root;
            var services = root.Elements(XName.Get("Service", Ns)).ToList();
            Assert.Null(services[0].Element(XName.Get("LocalisedServiceDescriptions", Ns)));
            Assert.Equal(new[] { "Internal" }, services[0].Element(XName.Get("Beacons", Ns)).Elements().Select(e => e.Name.LocalName));
            Assert.Null(services[0].Descendants(XName.Get("Gateway", Ns)).Single().Attribute("Default"));
            Assert.Null(services[1].Element(XName.Get("Beacons", Ns)));

            var read = (Services)new XmlSerializer(typeof(Services)).Deserialize(new StringReader(xml));
            Assert.Equal(authType.Domain, read.Service[0].Gateways.Single().Auth);
        }
    }
}
