using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Web;
using Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Manager;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Xunit;

namespace Resources.Tests.ResourcesCommonWeb
{
    /// <summary>
    /// Part 061: the resources startup module's components over the resourcesGateways and resourcesService sections.
    /// </summary>
    public class ResourcesCommonWebTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "resweb-" + Guid.NewGuid().ToString("N") + ".config");

        public void Dispose() => File.Delete(path);

        private ConfigurationOverride Configure(string gateways)
        {
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='resourcesGateways' type='" + typeof(GatewaysConfigurationSection).AssemblyQualifiedName + "' />"
                + "<section name='resourcesService' type='" + typeof(ResourcesServiceSection).AssemblyQualifiedName + "' />"
                + "</sectionGroup></configSections><obrotro.deliveryservices>"
                + "<resourcesGateways requireTokenConsistency='false'><gateways>" + gateways + "</gateways></resourcesGateways>"
                + "<resourcesService substituteDesktopImage='true' /></obrotro.deliveryservices></configuration>");
            return new ConfigurationOverride(ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None));
        }

        [Fact]
        public void StartupModuleRegistersTheGatewaysAndServiceSettingsOfTheStore()
        {
            using (Configure("<gateway name='ag1' address='https://ag1.example/'><hostnames><hostname name='ag1.example:443' /></hostnames>"
                + "<staUrls><staUrl url='https://sta1.example/scripts/ctxsta.dll' /></staUrls></gateway>"
                + "<gateway name='nohosts' />"))
            {
                WindsorServiceLocatorInitializer.Initialize();
                var module = new ResourcesStartupModule();
                module.PreRegisterComponents();
                module.RegisterComponents();

                var configuration = ServiceLocation.GetInstance<GatewaysConfiguration>(ResourcesStartupModule.ResourcesGatewaysConfiguration);
                Assert.False(configuration.RequireTokenConsistency);
                var gateway = Assert.Single(configuration.Gateways);
                Assert.Equal("ag1", gateway.Name);
                Assert.Equal("ag1.example", gateway.HostsAndPorts.Single().Host);
                Assert.Equal("https://sta1.example/scripts/ctxsta.dll", gateway.StaGroup.StaURLs.Single().StaUrl);
                Assert.NotNull(ServiceLocation.GetInstanceOrDefault<GatewayRequestHandler>());
                Assert.IsType<DesktopImageSubstituter>(ServiceLocation.GetInstance<IResourceImageSubstituter>(ResourcesStartupModule.ResourceImageSubstituter));
            }
        }

        [Fact]
        public void GatewayWithAnInvalidHostFailsTheSection()
        {
            using (Configure("<gateway name='bad'><hostnames><hostname name='bad host:x' /></hostnames></gateway>"))
            {
                Assert.Throws<ConfigurationErrorsException>(() => new GatewaysConfigurationParser().Create());
            }
        }
    }
}
