namespace Obrotro.DeliveryServices.SubscriptionsManagement
{
    using System.Linq;

    using Castle.MicroKernel.Registration;
    using Castle.Windsor;

    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WindsorServiceLocator;

    /// <summary>
    /// Required to instantiate the WCF Service during startup. 
    /// Implements the instatiable module interface
    /// </summary>
    public class SubscriptionsManagementStartupModule : IStartupModule
    {
        /// <summary>
        /// Registers the required components for this Startup module during the processing of this module in the Bootstrapper. 
        /// Multiple register methods are provided so that other modules may depend on the other components being registered by a particular module.
        /// </summary>
        public void RegisterComponents()
        {
            WindsorContainer container = GetWindsorContainer();
            var serviceControls = ServiceLocation.GetInstance<ServiceControlsSettings>();

            // The match is ordinal and case-sensitive, so the configured name must be spelt
            // exactly; with no match the settings are null and the service registers as disabled.
            var serviceControlSettings = serviceControls.FirstOrDefault(s => string.Equals(s.Name, "subscriptionsManagementService", System.StringComparison.Ordinal));

            // The settings are looked up once at registration, and the factory then captures them,
            // so later changes to the configuration list are not seen. The registration name must
            // match the name other code passes to the locator to find this service.
            container.Register(Component.For<IWcfServiceControl>().Named("subscriptionsManagementService").UsingFactoryMethod(
                () => new SubscriptionManagementService(serviceControlSettings)));
        }

        /// <summary>
        /// Registers any components needed before the bootstrapper registers components.
        /// </summary>
        public void PreRegisterComponents()
        {
        }

        /// <summary>
        /// Registers components that need to be published after the bootstrapper has registered components.
        /// </summary>
        /// <remarks>
        /// This is generally used by components that need to make use of services that other modules
        /// have made available inside of <see cref="RegisterComponents"/>.
        /// </remarks>
        public void PostRegisterComponents()
        {
        }

        /// <summary>
        /// Gets windsor container
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            // This relies on the Windsor locator having been initialized before the bootstrapper
            // runs RegisterComponents.
            WindsorContainer container = WindsorServiceLocatorInitializer.Locator.Container;
            return container;
        }
    }
}
