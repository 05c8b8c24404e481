using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints;
using Obrotro.DeliveryServices.Web.Route.Configuration.Interfaces;
using Xunit;

namespace Web.Tests.WebRouteConfiguration
{
    /// <summary>A feature's section carrying a route table, as the feature parts declare theirs.</summary>
    public class TestRouteSection : ConfigurationSection, IRouteTableElementProvider
    {
        [ConfigurationProperty("routeTable")]
        public RouteTableElement RouteTable
        {
            get { return (RouteTableElement)this["routeTable"]; }
        }
    }

    public class ObrotroDeliveryServicesWebRouteCTests
    {
        private sealed class Capture : TraceListener
        {
            public readonly List<string> Lines = new List<string>();
            public override void Write(string message) { lock (Lines) Lines.Add(message); }
            public override void WriteLine(string message) { Write(message); }
        }

        private const string Routes = @"
  <auth><routeTable><routes>
    <add name='a' url='auth/a'><data><add name='endpointId' value='Auth' /><add name='endpointCapabilities' value='x,y' /></data></add>
    <add name='b' url='auth/b'><data><add name='endpointId' value='' /></data></add>
    <add name='c' url='auth/c'><data><add name='endpointCapabilities' value='z' /></data></add>
    <add name='d' url='auth/d'><data><add name='other' value='1' /></data></add>
    <add name='e' url='auth/e' />
  </routes></routeTable></auth>
  <store><routeTable><routes>
    <add name='s' url='store/s'><data><add name='endpointId' value='Shared' /></data></add>
  </routes></routeTable></store>";

        private static string Config(string body, bool withRouting = true)
        {
            string section = typeof(TestRouteSection).AssemblyQualifiedName;
            return "<?xml version='1.0'?><configuration><configSections>"
                + "<section name='auth' type='" + section + "' /><section name='store' type='" + section + "' />"
                + "<section name='bad' type='" + section + "' />"
                + (withRouting ? "<sectionGroup name='obrotro.deliveryservices'><section name='routing' type='" + typeof(RoutingSection).AssemblyQualifiedName + "' /></sectionGroup>" : "")
                + "</configSections>" + body + "</configuration>";
        }

        private static T WithConfig<T>(string xml, Capture capture, Func<T> read)
        {
            string path = Path.Combine(Path.GetTempPath(), "routec-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(path, xml);
            Trace.Listeners.Add(capture);
            try
            {
                ConfigurationUtil.ReadConfigurationFromFile(path);
                return read();
            }
            finally
            {
                ConfigurationUtil.OverrideConfiguration = null;
                Trace.Listeners.Remove(capture);
                File.Delete(path);
            }
        }

        // The web application's routing configuration: base URL, service name, endpoints of the route
        // tables then the external ones, the first of a repeated id kept and the repeat logged.
        [Fact]
        public void CreateRoutingConfiguration_ReadsSectionAndRouteTables_LogsSkippedAndRepeatedEndpoints()
        {
            var capture = new Capture();
            var routing = "<obrotro.deliveryservices><routing hostBaseUrl='https://ds.example' serviceName='Store'><externalEndpoints>"
                + "<add id='Cloud' url='https://cloud.example/api' capabilities='c1' /><add id='Shared' url='https://other.example/s' />"
                + "</externalEndpoints></routing></obrotro.deliveryservices>";

            RoutingSettings settings = WithConfig(Config(Routes + routing), capture, () => new RoutingSectionParser().CreateRoutingConfiguration());

            Assert.Equal("https://ds.example", settings.HostBaseUrl);
            Assert.Equal("Store", settings.ServiceName);
            Assert.Equal(new[] { "Auth", "Shared", "Cloud" }, settings.Endpoints.Select(e => e.Id));
            Assert.Equal(new[] { "auth/a", "store/s", "https://cloud.example/api" }, settings.Endpoints.Select(e => e.Url));
            Assert.Equal(new[] { false, false, true }, settings.Endpoints.Select(e => e.IsAbsoluteUrl));
            Assert.Equal(new[] { "x", "y" }, settings.Endpoints[0].Capabilities);
            Assert.Null(settings.Endpoints[1].Capabilities);
            Assert.Contains(capture.Lines, l => l.Contains("[2005:1] A route with an empty endpoint id was ignored."));
            Assert.Contains(capture.Lines, l => l.Contains("[2005:3] A route with endpoint capabilities but no endpoint id was ignored."));
            Assert.Contains(capture.Lines, l => l.Contains("[2005:2] More than one endpoint has the id 'Shared'"));
        }

        // Skipped routes are counted apart: an empty id, capabilities with no id; a route with
        // neither, or with no data, is dropped uncounted.
        [Fact]
        public void GetInternalEndpoints_CountsEmptyIdsAndCapabilitiesWithoutId()
        {
            InvalidEndpointsState state = null;
            var endpoints = WithConfig(Config(Routes, false), new Capture(), () => InternalEndpointsHelper.GetInternalEndpoints(out state).ToList());

            Assert.Equal(new[] { "Auth", "Shared" }, endpoints.Select(e => e.Id));
            Assert.Equal(1, state.EmptyEndpointCount);
            Assert.Equal(1, state.CapabilitiesWithoutEndpointCount);
        }

        // A section that cannot be read stops the routing setup, logged by its name, unless the
        // caller asks to ignore it (as the endpoints cmdlet does).
        [Fact]
        public void GetAllRouteTableElements_InvalidSection_LoggedAndThrownUnlessIgnored()
        {
            string xml = Config(Routes + "<bad><routeTable><routes><add name='n' url='x' bogus='1' /></routes></routeTable></bad>", false);
            var capture = new Capture();

            Assert.Throws<ConfigurationErrorsException>(() => WithConfig(xml, capture, () => RouteTableHelper.GetAllRouteTableElements()));
            Assert.Contains(capture.Lines, l => l.Contains("[2006:1] The routing configuration section 'bad' is missing or invalid."));

            var tables = WithConfig(xml, new Capture(), () => RouteTableHelper.GetAllRouteTableElements(true));
            Assert.Equal(new[] { "a", "s" }, tables.Select(t => t.Routes.Entries().First().Name));
        }

        // With no routing section there are no settings, and the error names the section.
        [Fact]
        public void CreateRoutingConfiguration_NoRoutingSection_LogsErrorAndReturnsNull()
        {
            var capture = new Capture();

            Assert.Null(WithConfig(Config(Routes, false), capture, () => new RoutingSectionParser().CreateRoutingConfiguration()));
            Assert.Contains(capture.Lines, l => l.Contains("[2006:1] The routing configuration section 'obrotro.deliveryservices/routing' is missing or invalid."));
        }
    }
}
