using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Configuration;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Web;
using Obrotro.DeliveryServices.DazzleResources.Web.Controllers;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Models.Launch;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Xunit;

namespace Resources.Tests.DazzleResourcesWeb
{
    /// <summary>
    /// Part 042: the Dazzle resources startup module's subscriptions factories over the store's dazzleSubscriptions
    /// section, and the launch parameters' mapping onto the launch settings.
    /// </summary>
    public class DazzleResourcesWebTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "dazzleweb-" + Guid.NewGuid().ToString("N") + ".config");

        public void Dispose() => File.Delete(path);

        private ISubscriptionsManager CreateManager(string subscriptions)
        {
            File.WriteAllText(path, "<?xml version='1.0'?><configuration><configSections><sectionGroup name='obrotro.deliveryservices'>"
                + "<section name='dazzleSubscriptions' type='" + typeof(SubscriptionsConfiguration).AssemblyQualifiedName + "' />"
                + "</sectionGroup></configSections><connectionStrings /><obrotro.deliveryservices>" + subscriptions
                + "</obrotro.deliveryservices></configuration>");
            using (new ConfigurationOverride(ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None)))
            {
                // A new container for each test: the module registers fixed component names.
                typeof(WindsorServiceLocatorInitializer).GetField("locator", BindingFlags.NonPublic | BindingFlags.Static)
                    .SetValue(null, new Obrotro.DeliveryServices.WindsorServiceLocator.WindsorServiceLocator());
                WindsorServiceLocatorInitializer.Initialize();
                WindsorServiceLocatorInitializer.Locator.Container.Register(
                    Component.For<RoutingSettings>().Instance(new RoutingSettings { HostBaseUrl = "http://127.0.0.1/" }));
                new DazzleResourcesStartupModule().RegisterComponents();
                return ServiceLocation.GetInstance<ISubscriptionsManagerFactory>("subscriptionsManagerFactory").Create();
            }
        }

        [Fact]
        public void LockedDownStoreGetsReadOnlySubscriptions()
        {
            var manager = CreateManager("<dazzleSubscriptions enabled='true' factoryName='lockedDownSubscriptionsManagerFactoryFactory' />");

            Assert.True(manager.Enabled);
            Assert.True(manager.IsReadOnly);
        }

        [Fact]
        public void DisabledSqlSubscriptionsGiveADisabledManager()
        {
            var manager = CreateManager("<dazzleSubscriptions enabled='false' factoryName='adoSubscriptionsFactoryFactory' connectionStringKey='none' />");

            Assert.False(manager.Enabled);
        }

        [Fact]
        public void LaunchParametersMapOntoTheLaunchSettings()
        {
            var settings = LaunchControllerUtilities.ParseLaunchParameters(new LaunchParametersDto
            {
                ColorDepth = ColorDepthTypeDto.Color256,
                TransparentKeyPassthrough = TransparentKeyTypeDto.FullscreenOnly,
                AudioType = AudioTypeDto.Disabled,
            }, DateTime.UtcNow, out var error);

            Assert.Null(error);
            Assert.Equal(ColorDepth.Bpp8, settings.ColorDepth);
            Assert.Equal(KeyPassthrough.FullScreenOnly, settings.KeyPassthrough);
            Assert.Equal(AudioQuality.Off, settings.AudioQuality);
            Assert.Null(LaunchControllerUtilities.ParseLaunchParameters(null, DateTime.UtcNow, out error));
            Assert.NotNull(error);
        }
    }
}
