using System;
using System.IO;
using Obrotro.DeliveryServices.AnonymousStore.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Xunit;

namespace Web.Tests.AnonymousStoreConfiguration
{
    public class ObrotroDeliveryServicesAnonymousTests
    {
        // The anonymous store's section, declared in the web application's configuration, hands its
        // route table to the routing setup (RouteHelper.MapAllRoutes reads it this way).
        [Fact]
        public void AnonymousStoreSection_RouteTableFoundByRouting()
        {
            string xml = "<?xml version='1.0'?><configuration><configSections>"
                + "<section name='anonymousStore' type='" + typeof(AnonymousStoreSectionHandler).AssemblyQualifiedName + "' />"
                + "</configSections><anonymousStore><routeTable><routes>"
                + "<add name='AnonymousTokenValidation' url='AnonymousToken/TokenValidation'><defaults>"
                + "<add param='controller' value='AnonymousToken' /><add param='action' value='TokenValidation' />"
                + "</defaults></add></routes></routeTable></anonymousStore></configuration>";
            string path = Path.Combine(Path.GetTempPath(), "anonstore-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(path, xml);
            try
            {
                ConfigurationUtil.ReadConfigurationFromFile(path);
                RouteTableElement table = Assert.Single(RouteTableHelper.GetAllRouteTableElements(inherit: false));
                RouteElement route = Assert.Single(table.Routes.Entries());
                Assert.Equal("AnonymousToken/TokenValidation", route.Url);
                Assert.Equal("TokenValidation", route.Defaults.GetValues()["action"]);
            }
            finally
            {
                ConfigurationUtil.OverrideConfiguration = null;
                File.Delete(path);
            }
        }
    }
}
