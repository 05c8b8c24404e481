/*
 * Startup module for the host itself. During pre-registration it adds a logger, the service
 * control settings and a feature toggle state to the Windsor container behind the service locator,
 * each built by a factory method when first resolved. Its registration and post-registration
 * phases do nothing.
 */
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost
{
    using Obrotro.DeliveryServices.Logging;
    using Obrotro.DeliveryServices.Logging.Interfaces;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
    using Obrotro.DeliveryServices.Framework.FeatureToggle;
    using Castle.Windsor;

    public class ServiceHostingStartupModule : IStartupModule
    {
        public void RegisterComponents()
        {
        }

        public void PreRegisterComponents()
        {
            // Needs WindsorServiceLocatorInitializer.Initialize to have run first, as OnStart
            // ensures before calling the startup modules.
            WindsorContainer container = GetWindsorContainer();

            container.Register(Component
                .For<ILogger>()
                .Named("logger")
                .UsingFactoryMethod(() => new LoggerConfigurationParser().CreateLogger()));

            // Supplies the ServiceControlsSettings that the ServiceHostingController constructor
            // fetches, in place of its default settings.
            container.Register(
                Component
                    .For<ServiceControlsSettings>()
                    .Named("serviceControlSettings")
                    .UsingFactoryMethod(() => new ServiceControlsSettingsConfigurationParser(null).CreateServiceControlsSettings()));

            container.Register(
                Component
                    .For<IFeatureToggleState>()
                    .Named("featureToggleState")
                    .UsingFactoryMethod(() => new FeatureToggleState()));
        }


        public void PostRegisterComponents()
        {

        }


        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
