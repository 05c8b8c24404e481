using System.Web.Mvc;
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.AGDiscover.Web;
using Obrotro.DeliveryServices.AGDiscover.Web.Controllers;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Xunit;

namespace Web.Tests.AGDiscoverWeb
{
    /// <summary>
    /// Part 283: the discovery module registers the web application's host base URL, and the
    /// discovery controller answers it as plain text.
    /// </summary>
    public class ObrotroDeliveryServicesAGDiscoverWebTests
    {
        [Fact]
        public void StartupModuleRegistersTheHostBaseUrlThatDiscoverAnswers()
        {
            FreshWindsorLocator.Initialize();
            WindsorServiceLocatorInitializer.Locator.Container.Register(Component.For<RoutingSettings>().Named("routing283")
                .Instance(new RoutingSettings { HostBaseUrl = "https://sf.test/Citrix/Roaming//" }));
            new AGDiscoverStartupModule().RegisterComponents();

            var result = Assert.IsType<ContentResult>(new AGDiscoverController().Discover());

            Assert.Equal("https://sf.test/Citrix/Roaming", result.Content);
            Assert.Equal("text/plain", result.ContentType);
            Assert.Empty(result.ContentEncoding.GetPreamble());
        }
    }
}
