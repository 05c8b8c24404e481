using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.PnaProtocol.Redirect.Configuration;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace Obrotro.DeliveryServices.PnaProtocol.Redirect
{
    /// <summary>
    /// A class used to initialise the PNA redirect module
    /// </summary>
    public class PnaRedirectStartupModule : Mvc.IStartupModule
    {
        /// <summary>
        /// Nothing runs at startup; all setup happens in RegisterComponents.
        /// </summary>
        public void Initialize() { }

        /// <summary>
        /// Sets up WindsorContainer. Registers classes used in module
        /// </summary>
        public void RegisterComponents()
        {
            // The container is taken from the shared service locator, so registrations here are
            // visible to every caller of ServiceLocation.
            Castle.Windsor.WindsorContainer windsorContainer = GetWindsorContainer();

            // Register configuration parser and create instance once.
            windsorContainer.Register(
                Component.For<PnaRedirectSection>()
                    .Named("pnaRedirectConfigurationParser")
                    .UsingFactoryMethod(() => new PnaConfigurationParser().Create(), false));
        }

        /// <summary>
        /// No work is needed before or after registration for this module.
        /// </summary>
        public void PreRegisterComponents() { }

        public void PostRegisterComponents() { }

        /// <summary>
        /// Gets the windsor container
        /// </summary>
        /// <returns>Windsor container</returns>
        private static Castle.Windsor.WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
