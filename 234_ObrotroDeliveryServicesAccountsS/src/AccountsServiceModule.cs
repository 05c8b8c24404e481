/*
 * Startup module whose only work is registering AccountsServiceConfiguration in the Windsor
 * container held by the service locator; the other lifecycle hooks do nothing.
 */
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace Obrotro.DeliveryServices.AccountsService
{
    public class AccountsServiceModule : IStartupModule
    {
        public void Initialize()
        {
        }

        public void RegisterComponents()
        {
            var windsorContainer = GetWindsorContainer();

            // The factory method defers parsing until the component is resolved, so a parse
            // failure shows up at resolution rather than at registration.
            windsorContainer.Register(
                Component.For<AccountsServiceConfiguration>()
                    .Named("accountsServiceConfiguration")
                    .UsingFactoryMethod(() => new AccountsServiceConfigurationParser().Create()));
        }

        public void PreRegisterComponents()
        {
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
