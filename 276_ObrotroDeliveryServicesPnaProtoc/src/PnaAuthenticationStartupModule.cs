/*
 * A startup module whose one piece of work is registering PnaAuthenticationSection in the shared
 * Windsor container. The registration uses a factory that parses the configuration section.
 * Initialize and the pre- and post-registration hooks do nothing. PnaAuthenticationLogic later
 * resolves the section through ServiceLocation.
 */
using Castle.MicroKernel.Registration;
using Castle.Windsor;

namespace Obrotro.DeliveryServices.PnaProtocol.Authentication
{
    using System.Web;
    using System.Web.Security;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Mvc;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.PnaProtocol.Authentication.Configuration;
    using Obrotro.DeliveryServices.PnaProtocol.Authentication.Controllers;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WindsorServiceLocator;

    public class PnaAuthenticationStartupModule : IStartupModule
    {
        public void Initialize()
        {
        }

        public void RegisterComponents()
        {
            WindsorContainer container = GetWindsorContainer();

            // The factory runs when the component is first resolved. With Windsor's default
            // singleton lifestyle that happens once, and a missing or mistyped section fails at
            // that resolve, not at startup.
            container.Register(
                // Configuration
                Component.For<PnaAuthenticationSection>().Named("pnaAuthenticationConfigurationProvider").UsingFactoryMethod<PnaAuthenticationSection>(
                    () => new PnaAuthenticationConfigurationParser().CreateConfiguration()));
        }

        public void PreRegisterComponents()
        {
        }

        public void PostRegisterComponents()
        {
        }

        /// <summary>
        /// Uses the container owned by the Windsor service locator, so the registration is the same
        /// one that ServiceLocation lookups see.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
