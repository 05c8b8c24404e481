using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.AGDiscover.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Xunit;

namespace Web.Tests.AGDiscoverConfiguration
{
    public class ObrotroDeliveryServicesAGDiscoverConfigurationTests
    {
        private static string Config(string body)
        {
            return "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='agDiscover' type='" + typeof(AGDiscoverSection).AssemblyQualifiedName + "' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices>" + body + "</obrotro.deliveryservices></configuration>";
        }

        private static T WithConfig<T>(string xml, Func<T> read)
        {
            string path = Path.Combine(Path.GetTempPath(), "agdiscover-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(path, xml);
            try
            {
                ConfigurationUtil.ReadConfigurationFromFile(path);
                return read();
            }
            finally
            {
                ConfigurationUtil.OverrideConfiguration = null;
                File.Delete(path);
            }
        }

        // The web application's routing setup finds the discovery route in the agDiscover section.
        [Fact]
        public void GetAllRouteTableElements_TakesTheAGDiscoverRouteTable()
        {
            string xml = Config("<agDiscover><routeTable><routes><add name='discover' url='discover'><defaults>"
                + "<add param='controller' value='AGDiscover' /><add param='action' value='Discover' />"
                + "</defaults></add></routes></routeTable></agDiscover>");

            var route = WithConfig(xml, () => RouteTableHelper.GetAllRouteTableElements(inherit: false)).Single().Routes.Entries().Single();

            Assert.Equal("discover", route.Url);
            Assert.Equal("discover", route.Name);
        }
    }
}
