using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using CommonServiceLocator;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Web.Route;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Web.Tests.WebRouteConfiguration;
using Xunit;

namespace Web.Tests.WebRoute
{
    public class ObrotroDeliveryServicesWebRouteTests
    {

        // An ICloudCustomer answering only StoreFrontDomain.
        private sealed class Customer : RealProxy
        {
            public Customer() : base(typeof(ICloudCustomer)) { }
            public override IMessage Invoke(IMessage msg) =>
                new ReturnMessage("acme.cloud.test", null, 0, null, (IMethodCallMessage)msg);
        }

        private sealed class Context : HttpContextBase
        {
            private sealed class Req : HttpRequestBase { public override string ApplicationPath => "/Obrotro/Store"; }
            public override HttpRequestBase Request => new Req();
        }

        // The web application maps the route tables of every section: each table's ignores first,
        // its routes by order, a named handler type or else MVC, unresolved handlers dropped, and
        // the override put back once read.
        [Fact]
        public void MapAllRoutes_MapsEverySectionsTableInOrder()
        {
            string section = typeof(TestRouteSection).AssemblyQualifiedName;
            string xml = "<?xml version='1.0'?><configuration><configSections>"
                + "<section name='auth' type='" + section + "' /><section name='store' type='" + section + "' /></configSections>"
                + "<auth><routeTable><ignoreRoutes><add url='{resource}.axd/{*pathInfo}' /></ignoreRoutes><routes>"
                + "<add name='b' url='auth/b' order='2' handler='" + typeof(StopRoutingHandler).AssemblyQualifiedName + "' />"
                + "<add name='a' url='auth/a' order='1'><defaults><add param='action' value='Index' /></defaults>"
                + "<data><add name='endpointId' value='Auth' /></data></add>"
                + "<add name='x' url='auth/x' handler='No.Such.Handler' /></routes></routeTable></auth>"
                + "<store><routeTable><routes><add name='s' url='store/s' /></routes></routeTable></store></configuration>";
            string path = Path.Combine(Path.GetTempPath(), "route-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(path, xml);
            var routes = new System.Web.Routing.RouteCollection { new Route("stale", new StopRoutingHandler()) };
            try
            {
                RouteHelper.MapAllRoutes(ConfigurationManager.OpenMappedExeConfiguration(
                    new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None), routes);
            }
            finally
            {
                File.Delete(path);
            }

            Assert.Null(ConfigurationUtil.OverrideConfiguration);
            var mapped = routes.Cast<Route>().ToList();
            Assert.Equal(new[] { "{resource}.axd/{*pathInfo}", "auth/a", "auth/b", "store/s" }, mapped.Select(r => r.Url));
            Assert.IsType<StopRoutingHandler>(mapped[0].RouteHandler);
            Assert.IsType<MvcRouteHandler>(mapped[1].RouteHandler);
            Assert.IsType<StopRoutingHandler>(mapped[2].RouteHandler);
            Assert.Equal("Index", mapped[1].Defaults["action"]);
            Assert.Equal("Auth", mapped[1].DataTokens["endpointId"]);
            Assert.Same(mapped[3], routes["store/s"]);
        }

        // Redirects use the cloud customer's StoreFront domain over HTTPS when there is one, else
        // the configured host URL; the service name comes from the routing settings.
        [Fact]
        public void GetHostBaseUrl_PrefersCloudCustomerDomain()
        {
            var locator = new DictionaryLocator();
            locator.Services[typeof(RoutingSettings)] = new RoutingSettings { HostBaseUrl = "https://ds.test", ServiceName = "Store" };
            ServiceLocator.SetLocatorProvider(() => locator);
            try
            {
                Assert.Equal("https://ds.test", RoutingHelper.GetHostBaseUrl());
                Assert.Equal("Store", RoutingHelper.GetServiceName());
                locator.Services[typeof(ICloudCustomer)] = new Customer().GetTransparentProxy();
                Assert.Equal("https://acme.cloud.test", RoutingHelper.GetHostBaseUrl());
            }
            finally
            {
                ServiceLocator.SetLocatorProvider(null);
            }
        }

        // Route paths are put under the application path with exactly one slash between parts.
        [Fact]
        public void ToRelativePath_JoinsApplicationPathWithOneSlash()
        {
            Assert.Equal("/Obrotro/Store/auth/v1", RoutingHelper.ToRelativePath("/auth/v1", new Context()));
            Assert.Equal("/auth", RoutingHelper.ToRelativePath("/auth", (HttpContext)null));
            Assert.Throws<ArgumentNullException>(() => RoutingHelper.ToRelativePath(null, new Context()));
            Assert.Equal("https://sf.test/Store/a/b", RoutingHelper.PathCombine("https://sf.test/", "/Store", "a", "/b"));
        }
    }
}
