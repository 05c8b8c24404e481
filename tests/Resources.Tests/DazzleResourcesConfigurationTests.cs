using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.DazzleResources.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration.Model.Common;
using Xunit;

namespace Resources.Tests.DazzleResourcesConfiguration
{
    /// <summary>
    /// Part 201: the store's dazzleResources section of the web application's configuration: its route table joins
    /// the routing, its common data gives the CAS token service id, and the store service's model reads and saves it.
    /// </summary>
    public class DazzleResourcesConfigurationTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "dazzle-" + Guid.NewGuid().ToString("N") + ".config");

        public DazzleResourcesConfigurationTests()
        {
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections>"
                + "<sectionGroup name='obrotro.deliveryservices'><section name='dazzleResources' type='"
                + typeof(DazzleResourcesSectionHandler).AssemblyQualifiedName + "' /></sectionGroup></configSections>"
                + "<obrotro.deliveryservices><dazzleResources><routeTable><routes><add name='Resources' url='Resources/List'>"
                + "<defaults><add param='controller' value='DazzleResources' /></defaults></add></routes></routeTable>"
                + "<commonData><add name='TokenServiceId' value='svc1' /><add name='other' value='x' /></commonData>"
                + "</dazzleResources></obrotro.deliveryservices></configuration>");
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(path);
        }

        [Fact]
        public void WebApplicationFindsTheRouteTableAndTheTokenServiceId()
        {
            ConfigurationUtil.ReadConfigurationFromFile(path);

            var section = ConfigurationUtil.GetSection("obrotro.deliveryservices/dazzleResources") as DazzleResourcesSectionHandler;
            RouteElement route = RouteTableHelper.GetAllRouteTableElements().Single().Routes.Entries().Single();

            Assert.Equal("Resources/List", route.Url);
            Assert.Equal("svc1", section?.CommonData["TokenServiceId"]?.Value);
            Assert.Null(section.CommonData["missing"]);
        }

        [Fact]
        public void StoreServiceReadsAndSavesTheCommonData()
        {
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
            var service = new StoreService(1, "/Obrotro/Store", "Store", configuration, Guid.NewGuid(), Guid.NewGuid(), new Dictionary<string, string>());

            Assert.Equal(new[] { "TokenServiceId=svc1", "other=x" }, service.StoreResources.CommonData.Select(d => d.Name + "=" + d.Value));

            service.StoreResources.CommonData = new ObjectDatas { new ObjectData("TokenServiceId") { Value = "svc2" } };
            service.Save();

            var saved = XDocument.Load(path).Descendants("dazzleResources").Single();
            Assert.Equal(new[] { "TokenServiceId=svc2" }, saved.Element("commonData").Elements("add").Select(a => a.Attribute("name").Value + "=" + a.Attribute("value").Value));
        }

        [Fact]
        public void SetRefusesNullAndOtherSettings()
        {
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
            var section = (DazzleResourcesSectionHandler)configuration.GetSection("obrotro.deliveryservices/dazzleResources");

            Assert.Throws<ArgumentNullException>(() => section.Set(null));
            Assert.Throws<NullReferenceException>(() => section.Set(new HttpBasicAuthentication()));
        }
    }
}
