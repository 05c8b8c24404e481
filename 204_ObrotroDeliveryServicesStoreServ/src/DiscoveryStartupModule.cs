using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Castle.MicroKernel.Registration;
using Castle.Windsor;

namespace Obrotro.DeliveryServices.StoreServiceRecord.Web
{
    /// <summary>
    /// Registers dependencies for Discovery component.
    /// </summary>
    public class DiscoveryStartupModule : IStartupModule
    {
        /// <summary>
        /// Initialize required services.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Register required dependencies for service.
        /// </summary>
        public void RegisterComponents()
        {
            // The container comes from the shared service locator, so it must be initialized
            // before this module registers, or the lookup fails.
            var container = GetWindsorContainer();
            // The factory method defers parsing until DiscoveryConfiguration is first resolved, so
            // configuration and tenant lookups run then, not at registration. Windsor's default
            // lifestyle is singleton, so the parsed result is reused for later requests.
            container.Register(
                Component.For<DiscoveryConfiguration>().Named("discoveryConfiguration")
                    .UsingFactoryMethod(() => new DiscoveryConfigurationParser().Create()));
        }
        /// <summary>
        /// This method will be executed before RegisterComponents
        /// Used for registring component.
        /// </summary>
        public void PreRegisterComponents()
        {
        }

        /// <summary>
        /// This method will be executed after RegisterComponents
        /// Use this method when you want to override your dependencies
        /// from other components.
        /// </summary>
        public void PostRegisterComponents()
        {
        }

        /// <summary>
        /// Returns the Windsor container for the application.
        /// </summary>
        /// <returns>Returns the Windsor container</returns>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
