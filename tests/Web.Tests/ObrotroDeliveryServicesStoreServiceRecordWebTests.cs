using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using CommonServiceLocator;
using Obrotro.DeliveryServices.CloudServices.Configuration.Model;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.ServiceRecords.Configuration;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;
using Obrotro.DeliveryServices.StoreServiceRecord.Web;
using Obrotro.DeliveryServices.StoreServiceRecord.Web.Controllers;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Xunit;

namespace Web.Tests.StoreServiceRecordWeb
{
    /// <summary>
    /// Part 204: the store's discovery document (DiscoveryStartupModule registers the parsed
    /// obrotro.deliveryservices/discovery section, DiscoveryDocumentController answers it).
    /// </summary>
    public class ObrotroDeliveryServicesStoreServiceRecordWebTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "discovery-" + Guid.NewGuid().ToString("N") + ".config");
        private readonly ConfigurationOverride configuration;

        public ObrotroDeliveryServicesStoreServiceRecordWebTests()
        {
            const string record = "<Service xmlns='http://www.obrotro.com/ServiceRecord'><SRID>1</SRID>"
                + "<Address>https://sf.example.com/Obrotro/Store/Resources/v2</Address></Service>";
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='discovery' type='" + typeof(DiscoverySection).AssemblyQualifiedName + "' /></sectionGroup></configSections>"
                + "<obrotro.deliveryservices><discovery storeendpoint='https://sf.example.com/Obrotro/Store/discovery' "
                + "authendpoint='https://sf.example.com/Obrotro/Store/auth' serviceRecord='" + System.Security.SecurityElement.Escape(record) + "' />"
                + "</obrotro.deliveryservices></configuration>");
            configuration = new ConfigurationOverride(ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None));
        }

        public void Dispose()
        {
            configuration.Dispose();
            ServiceLocator.SetLocatorProvider(null);
            File.Delete(path);
        }

        private sealed class Request : HttpRequestBase
        {
            public string[] Accept;
            public override string[] AcceptTypes => Accept;
        }

        private sealed class Context : HttpContextBase
        {
            public readonly Request Req = new Request();
            public override HttpRequestBase Request => Req;
        }


        private static ActionResult Get(string[] accept)
        {
            var context = new Context();
            context.Req.Accept = accept;
            var controller = new DiscoveryDocumentController();
            controller.ControllerContext = new ControllerContext(context, new RouteData(), controller);
            return controller.GetDiscoveryDocument();
        }

        // The web application runs the startup module, whose container entry parses the section; the
        // controller answers it as the discovery type to clients that list it, else as a provisioning file.
        [Fact]
        public void DiscoveryDocument_AnswersTheConfiguredDocumentByAcceptType()
        {
            FreshWindsorLocator.Initialize();
            new DiscoveryStartupModule().RegisterComponents();

            var result = Assert.IsType<XmlResult>(Get(new[] { "text/html", MimeTypes.DiscoveryDocument + ";q=0.9" }));
            var discovery = Assert.IsType<Discovery>(result.Data);
            Assert.Equal(MimeTypes.DiscoveryDocument, result.ContentType);
            Assert.Equal("https://sf.example.com/Obrotro/Store/discovery", discovery.Endpoint);
            Assert.Equal("https://sf.example.com/Obrotro/Store/auth", discovery.AuthEndpoint);
            Assert.Equal("1", discovery.Services.Service.Single().SRID);

            var other = Assert.IsType<XmlResult>(Get(null));
            Assert.Equal(MimeTypes.ProvisioningFile, other.ContentType);
            Assert.Same(discovery, other.Data);
        }

        // A cloud tenant gets its StoreFront domain in every address, service ids from the lowercased
        // new address and the sign-in endpoint of its authentication service.
        [Fact]
        public void Parser_RewritesAddressesForACloudCustomer()
        {
            var locator = new DictionaryLocator();
            locator.Services[typeof(ICloudCustomer)] = new CloudCustomerSettings { StoreFrontDomain = "acme.cloud.test", AuthServiceBaseUrl = "https://auth.cloud.test/" };
            ServiceLocator.SetLocatorProvider(() => locator);

            var discovery = new DiscoveryConfigurationParser().Create().Discovery;

            var service = discovery.Services.Service.Single();
            Assert.Equal("https://acme.cloud.test/Obrotro/Store/discovery", discovery.Endpoint);
            Assert.Equal("https://auth.cloud.test/endpoints/v1", discovery.AuthEndpoint);
            Assert.Equal("https://acme.cloud.test/Obrotro/Store/Resources/v2", service.Address.Value);
            Assert.Equal(CRC32Calculator.GetCRC32Hash("https://acme.cloud.test/obrotro/store/resources/v2"), service.SRID);
        }

        // Without the section there is no document, and the controller answers 404.
        [Fact]
        public void MissingSection_GivesNotFound()
        {
            var locator = new DictionaryLocator();
            locator.Services[typeof(DiscoveryConfiguration)] = new DiscoveryConfigurationParser { DiscoverySectionPath = "obrotro.deliveryservices/none" }.Create();
            ServiceLocator.SetLocatorProvider(() => locator);

            Assert.Equal(HttpStatusCode.NotFound, Assert.IsType<HttpStatusActionResult>(Get(null)).StatusCode);
        }
    }
}
