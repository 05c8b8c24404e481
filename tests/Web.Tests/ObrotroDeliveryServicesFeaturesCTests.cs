using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Features.CloudStore.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Xunit;

namespace Web.Tests.CloudStoreConfiguration
{
    public class ObrotroDeliveryServicesFeaturesCTests
    {
        private const string SectionPath = "obrotro.deliveryservices/cloudStore";

        // The web application's configuration, with the cloud store section in its group as web.config declares it.
        private static T WithConfig<T>(string cloudStore, Func<T> read)
        {
            string xml = "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='cloudStore' type='" + typeof(CloudStoreConfigSection).AssemblyQualifiedName + "' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices>" + cloudStore + "</obrotro.deliveryservices></configuration>";
            string path = Path.Combine(Path.GetTempPath(), "cloudstore-" + Guid.NewGuid().ToString("N") + ".config");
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

        // The section's route table joins the web application's routing, and its common data and canary switch are read.
        [Fact]
        public void Section_RouteTableFoundByRouting_CommonDataAndCanaryRead()
        {
            const string body = "<cloudStore><routeTable><routes><add name='CasTicket' url='Ticket/Cas'>"
                + "<defaults><add param='controller' value='CasTicket' /><add param='action' value='RequestTicket' /></defaults>"
                + "<data><add name='endpointId' value='CasTicket' /></data></add></routes></routeTable>"
                + "<commonData><add name='TokenServiceId' value='svc1' /></commonData><casTicketFeatureCanary isEnabled='true' /></cloudStore>";

            var (tables, section) = WithConfig(body, () => (RouteTableHelper.GetAllRouteTableElements(),
                (CloudStoreConfigSection)ConfigurationUtil.GetSection(SectionPath)));

            RouteElement route = tables.Single().Routes.Entries().Single();
            Assert.Equal("Ticket/Cas", route.Url);
            Assert.Equal("RequestTicket", route.Defaults.GetValues()["action"]);
            Assert.Equal("CasTicket", route.Data.GetValues()["endpointId"]);
            Assert.Equal("svc1", section.CommonData.GetValues()["TokenServiceId"]);
            Assert.True(section.CasTicketFeatureCanary.IsEnabled);
        }

        // A section with only its route table: no common data and the canary switch off, as the section's optional elements promise.
        [Fact]
        public void Section_OptionalElementsAbsent_EmptyCommonDataAndCanaryOff()
        {
            var section = WithConfig("<cloudStore><routeTable><routes /></routeTable></cloudStore>",
                () => (CloudStoreConfigSection)ConfigurationUtil.GetSection(SectionPath));

            Assert.Empty(section.CommonData.Entries());
            Assert.False(section.CasTicketFeatureCanary.IsEnabled);
        }
    }
}
