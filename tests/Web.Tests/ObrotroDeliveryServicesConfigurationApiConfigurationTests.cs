using System;
using System.IO;
using Obrotro.DeliveryServices.ConfigurationApi.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Xunit;

namespace Web.Tests.ConfigurationApiConfiguration
{
    public class ObrotroDeliveryServicesConfigurationApiConfigurationTests
    {
        private static void WithConfig(string body, Action read)
        {
            string xml = "<?xml version='1.0'?><configuration><configSections>"
                + "<section name='configurationApi' type='" + typeof(SectionHandler).AssemblyQualifiedName + "' />"
                + "</configSections>" + body + "</configuration>";
            string path = Path.Combine(Path.GetTempPath(), "configapi-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(path, xml);
            try
            {
                ConfigurationUtil.ReadConfigurationFromFile(path);
                read();
            }
            finally
            {
                ConfigurationUtil.OverrideConfiguration = null;
                File.Delete(path);
            }
        }

        // The web application's routing setup (RouteHelper.MapAllRoutes) takes the configuration API's routes from its section.
        [Fact]
        public void SectionHandler_RouteTableFoundByRouting()
        {
            WithConfig("<configurationApi><routeTable><routes><add name='ConfigurationApi' url='ConfigurationApi/{action}'><defaults>"
                + "<add param='controller' value='ConfigurationApi' /><add param='action' value='Summary' />"
                + "</defaults></add></routes></routeTable></configurationApi>", () =>
            {
                RouteTableElement table = Assert.Single(RouteTableHelper.GetAllRouteTableElements(inherit: false));
                RouteElement route = Assert.Single(table.Routes.Entries());
                Assert.Equal("ConfigurationApi/{action}", route.Url);
                Assert.Equal("Summary", route.Defaults.GetValues()["action"]);
            });
        }
    }
}
