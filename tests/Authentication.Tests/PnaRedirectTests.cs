using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Microsoft.Practices.ServiceLocation;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
using Obrotro.DeliveryServices.PnaProtocol.Redirect;
using Obrotro.DeliveryServices.PnaProtocol.Redirect.Configuration;
using Obrotro.DeliveryServices.PnaProtocol.Redirect.Controllers;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Xunit;

namespace Authentication.Tests.PnaRedirectProtocol
{
    // The PNA redirect (054) as the web application runs it: its startup module registers the pnaRedirect
    // section, and the config controller redirects legacy agents to the configured config.xml.
    [Collection("DeliveryServicesConfiguration")]
    public sealed class PnaRedirectTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "ds-pna-" + Guid.NewGuid().ToString("N") + ".config");

        public PnaRedirectTests()
        {
            File.WriteAllText(file, "<configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='pnaRedirect' type='" + typeof(PnaRedirectSection).AssemblyQualifiedName + "' />"
                + "<section name='emptyRedirect' type='" + typeof(PnaRedirectSection).AssemblyQualifiedName + "' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices>"
                + "<pnaRedirect xmlConfigUrl='https://store.example.test/Citrix/PNAgent/config.xml'><routeTable><routes /></routeTable></pnaRedirect>"
                + "<emptyRedirect><routeTable><routes /></routeTable></emptyRedirect></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            ServiceLocator.SetLocatorProvider(null);
            File.Delete(file);
        }

        private sealed class Server : HttpServerUtilityBase
        {
            public override string MapPath(string path) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.TrimStart('~', '/'));
        }

        private sealed class Context : HttpContextBase
        {
            public override HttpServerUtilityBase Server { get; } = new Server();
        }

        [Fact]
        public void StartupModuleRegistersTheSectionAndConfigRedirectsToItsUrl()
        {
            WindsorServiceLocatorInitializer.Initialize();
            new PnaRedirectStartupModule().RegisterComponents();

            var result = Assert.IsType<RedirectResult>(new ConfigController().Config());

            Assert.Equal("https://store.example.test/Citrix/PNAgent/config.xml", result.Url);
            Assert.False(result.Permanent);
        }

        [Fact]
        public void ConfigAnswersNotFoundWithoutAUrlAndTheParserRefusesAMissingSection()
        {
            var locator = new WindsorServiceLocator("<container/>");
            locator.Container.Register(Castle.MicroKernel.Registration.Component.For<PnaRedirectSection>()
                .Instance(new PnaConfigurationParser { SectionName = "obrotro.deliveryservices/emptyRedirect" }.Create()));
            ServiceLocator.SetLocatorProvider(() => locator);

            var result = Assert.IsType<HttpStatusActionResult>(new ConfigController().Config());

            Assert.Equal(HttpStatusCode.NotFound, result.StatusCode);
            var error = Assert.Throws<ConfigurationErrorsException>(() => new PnaConfigurationParser { SectionName = "obrotro.deliveryservices/none" }.Create());
            Assert.Contains("obrotro.deliveryservices/none", error.Message);
        }

        [Fact]
        public void PnAgentDtdServesTheShippedDtd()
        {
            var controller = new ConfigController();
            controller.ControllerContext = new ControllerContext(new Context(), new RouteData(), controller);

            var result = Assert.IsType<FilePathResult>(controller.PnAgentDtd());

            Assert.Equal("application/xml-dtd; charset=UTF-8", result.ContentType);
            Assert.True(File.Exists(result.FileName), result.FileName);
        }
    }
}
