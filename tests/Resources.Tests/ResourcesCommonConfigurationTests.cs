using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Model.Store;
using Xunit;
using LoadBalanceMode = Obrotro.StoreFront.Model.Store.LoadBalanceMode;

namespace Resources.Tests.ResourcesCommonConfiguration
{
    /// <summary>
    /// Part 248: the store's gatewayService, icaLaunchDefaults and optimalGatewayForFarmsCollection sections, read and
    /// saved by the store service's model, and the user farm mappings of the resourcesCommon section.
    /// </summary>
    public class ResourcesCommonConfigurationTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "rescommon-" + Guid.NewGuid().ToString("N") + ".config");

        public ResourcesCommonConfigurationTests()
        {
            string Section(string name, Type type) => "<section name='" + name + "' type='" + type.AssemblyQualifiedName + "' />";
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + Section("gatewayService", typeof(GatewayServiceSection))
                + Section("icaLaunchDefaults", typeof(IcaLaunchDefaultsConfigurationSection))
                + Section("optimalGatewayForFarmsCollection", typeof(OptimalGatewayForFarmsConfigurationSection))
                + "</sectionGroup></configSections><obrotro.deliveryservices>"
                + "<gatewayService enabled='true' customerId='c1' staTicketLifetime='00:05:00'><ignoreZones><zone uid='z1' /></ignoreZones></gatewayService>"
                + "<icaLaunchDefaults clientType='native' templateName='t1' />"
                + "<optimalGatewayForFarmsCollection>"
                + "<optimalGatewayForFarms enabledOnDirectAccess='true'><farms><farm name='F1' /><farm name='F2' /></farms>"
                + "<optimalGateway name='gw1' key='id1' useTwoTickets='true'><hostnames><hostname name='gw1.test:443' /></hostnames>"
                + "<staUrls><staUrl url='https://sta1/' /></staUrls></optimalGateway></optimalGatewayForFarms>"
                + "<optimalGatewayForFarms><zones><zone uid='z2' /></zones></optimalGatewayForFarms>"
                + "</optimalGatewayForFarmsCollection></obrotro.deliveryservices></configuration>");
        }

        public void Dispose() => File.Delete(path);

        private StoreService OpenStore() => new StoreService(1, "/Obrotro/Store", "Store",
            ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None),
            Guid.NewGuid(), Guid.NewGuid(), new Dictionary<string, string>());

        [Fact]
        public void StoreServiceReadsTheSections()
        {
            var store = OpenStore();

            Assert.True(store.GatewayService.Enabled);
            Assert.Equal("c1", store.GatewayService.CustomerId);
            Assert.Equal(TimeSpan.FromMinutes(5), store.GatewayService.SecureTicketLifetime);
            Assert.Equal(new[] { "z1" }, store.GatewayService.IgnoreZones);
            Assert.Null(store.GatewayService.GatewayDiscoveryProtocol);
            Assert.Equal("native", store.IcaLaunchDefaults.ClientType);

            var gateways = store.OptimalGatewaysForFarms;
            Assert.Equal(2, gateways.Count);
            Assert.Equal(new[] { "id1", "gw1", "F1,F2", "gw1.test:443", "https://sta1/" },
                new[] { gateways[0].Key, gateways[0].Name, string.Join(",", gateways[0].Farms), gateways[0].Hostnames.Single(), gateways[0].SecureTicketAuthorityUrls.Single().StaUrl });
            Assert.True(gateways[0].RequestTicketTwoSTAs && gateways[0].EnabledOnDirectAccess);
            Assert.True(gateways[1].NeverLaunchThroughGateway);
            Assert.Equal(new[] { "z2" }, gateways[1].Zones);
        }

        [Fact]
        public void StoreServiceSavesTheSections()
        {
            var store = OpenStore();
            var gateway = new OptimalGatewayForFarms("id9") { Name = "gw9", Address = "10.0.0.9" };
            gateway.Farms.Add("F9");
            gateway.Hostnames.Add("gw9.test");
            gateway.SecureTicketAuthorityUrls.Add(new SecureTicketAuthorityUrl("https://sta9/", true, "s"));
            store.OptimalGatewaysForFarms.Clear();
            store.OptimalGatewaysForFarms.Add(gateway);
            store.GatewayService.HandleZones = new[] { "h1", "h2" };
            store.IcaLaunchDefaults.TemplateName = "t2";
            store.Save();

            var root = XDocument.Load(path).Root.Element("obrotro.deliveryservices");
            var saved = root.Element("optimalGatewayForFarmsCollection").Elements("optimalGatewayForFarms").Single();
            Assert.Equal("F9", saved.Element("farms").Element("farm").Attribute("name").Value);
            var gw = saved.Element("optimalGateway");
            Assert.Equal(new[] { "gw9", "id9", "10.0.0.9", "gw9.test" },
                new[] { gw.Attribute("name").Value, gw.Attribute("key").Value, gw.Attribute("address").Value, gw.Element("hostnames").Element("hostname").Attribute("name").Value });
            Assert.Equal("True", gw.Element("staUrls").Element("staUrl").Attribute("staValidationEnabled").Value);
            var gatewayService = root.Element("gatewayService");
            Assert.Equal(new[] { "h1", "h2" }, gatewayService.Element("handleZones").Elements("zone").Select(z => z.Attribute("uid").Value));
            Assert.Equal("t2", root.Element("icaLaunchDefaults").Attribute("templateName").Value);
        }

        [Fact]
        public void OptimalGatewayMappingNeedsAFarmOrAZone()
        {
            var element = new OptimalGatewayForFarmsElement();

            Assert.Throws<ArgumentNullException>(() => element.Set(null));
            Assert.Throws<NullReferenceException>(() => element.Set(new StoreGateway()));
            Assert.Throws<ArgumentOutOfRangeException>(() => element.Set(new OptimalGatewayForFarms("gw")));
        }

        [Fact]
        public void UserFarmMappingKeepsGroupsAndFarmSetsInOrder()
        {
            var mapping = new UserFarmMapping { Name = "m1" };
            mapping.GroupMembers.Add("Everyone", "everyone");
            var farmSet = new EquivalentFarmSet { Name = "set1", LoadBalanceMode = LoadBalanceMode.LoadBalanced, AggregationGroupName = "ag" };
            farmSet.PrimaryFarms.AddRange(new[] { "B", "A" });
            farmSet.BackupFarms.Add("C");
            mapping.FarmSets.Add(farmSet);
            var element = new UserSiteMappingElement();

            element.Set(mapping);
            var read = (UserFarmMapping)element.Get();

            Assert.True(element.IsForEveryone());
            Assert.Equal("everyone", read.GroupMembers["Everyone"]);
            var set = read.FarmSets.Single();
            Assert.Equal(new object[] { "set1", "ag", LoadBalanceMode.LoadBalanced, "B,A", "C" },
                new object[] { set.Name, set.AggregationGroupName, set.LoadBalanceMode, string.Join(",", set.PrimaryFarms), string.Join(",", set.BackupFarms) });

            mapping.GroupMembers.Clear();
            mapping.GroupMembers.Add("Sales", "S-1-5-21-1");
            element.Set(mapping);
            Assert.False(element.IsForEveryone());
            Assert.Equal(new[] { "S-1-5-21-1" }, element.Groups.GetSids());
        }
    }
}
