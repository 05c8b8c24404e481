using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.Authentication.FormsProtocol.KeyExchange.Interfaces;
using Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.Configuration.Settings;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Castle.Windsor;

namespace Obrotro.DeliveryServices.Authentication.KeyExchange.RalbeTia.StartUp
{
    /// <summary>
    /// DI module for the RalbeTia key exchange method.
    /// </summary>
    public class RalbeTiaStartupModule : IStartupModule
    {
        /// <summary>
        /// The name of the default RalbeTia settings.
        /// </summary>
        public static readonly string DefaultRalbeTiaSettings = "defaultRalbeTiaSettings";

        /// <summary>
        /// Initializes the <see cref="RalbeTiaStartupModule"/>.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Registers class.
        /// </summary>
        public void RegisterComponents()
        {
            var container = GetWindsorContainer();
            // The factory is registered under the exchange method's name, and a factory method
            // builds it from the routing and RalbeTia settings resolved at that point.
            container.Register(Component.For<IKeyExchangeHandlerFactory>().Named(RalbeTiaKeyExchangeHandlerFactory.ExchangeMethod).UsingFactoryMethod(() => new RalbeTiaKeyExchangeHandlerFactory(ServiceLocation.GetInstance<RoutingSettings>(), ServiceLocation.GetInstance<RalbeTiaSettings>())));
        }

        /// <summary>
        /// Registers the RalbeTia settings before the factory that depends on them.
        /// </summary>
        public void PreRegisterComponents()
        {
            var container = GetWindsorContainer();
            // The settings are registered during pre-registration, so they can be resolved when
            // the factory is built in RegisterComponents.
            container.Register(Component.For<RalbeTiaSettings>().Named(RalbeTiaStartupModule.DefaultRalbeTiaSettings).UsingFactoryMethod<RalbeTiaSettings>(() => new RalbeTiaSettingsParser().CreateRalbeTiaSettings()));
        }

        /// <summary>
        /// Master post hook for dependencies of this module that have already been registered.
        /// </summary>
        public void PostRegisterComponents()
        {
        }

        /// <summary>
        /// Gets the Windsor container from the service locator to allow registration.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return Obrotro.DeliveryServices.WindsorServiceLocator.WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
