/*
 * Registers the discovery configuration in the Windsor container through a factory that builds it
 * from routing settings when it is resolved. The other startup hooks do nothing.
 */
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace Obrotro.DeliveryServices.AGDiscover.Web
{
    /// <summary>
    /// This class is used by the framework to initialize this module.
    /// </summary>
    public class AGDiscoverStartupModule : IStartupModule
    {
        public void Initialize()
        {
        }

        public void RegisterComponents()
        {
            IWindsorContainer windsorContainer = GetWindsorContainer();
            // The factory runs when the component is first resolved, not here, so RoutingSettings
            // only needs to be resolvable by then. Under Windsor's default singleton lifestyle,
            // its result is reused.
            windsorContainer.Register(Component.For<AGDiscoverConfiguration>().Named("discoveryConfiguration").UsingFactoryMethod(() =>
            {
                AGDiscoverConfigurationParser configurationResolver = new AGDiscoverConfigurationParser();
                configurationResolver.RoutingConfiguration = ServiceLocation.GetInstance<RoutingSettings>();
                return configurationResolver.Create();
            }));
        }

        public void PreRegisterComponents()
        {
        }

        public void PostRegisterComponents()
        {
        }

        private static WindsorContainer GetWindsorContainer()
        {
            // Relies on the Windsor service locator having been initialized before registration.
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
