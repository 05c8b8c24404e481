/*
 * Startup module that registers the redirection handler and the business logic in the shared
 * Windsor container, under fixed names, so that the service locator can resolve them. Its
 * Initialize and its pre- and post-registration hooks do nothing.
 */
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace Obrotro.DeliveryServices.AccountRedirection
{
    public class AccountRedirectionModule : IStartupModule
    {
        public void Initialize()
        {

        }

        public void RegisterComponents()
        {
            var windsorContainer = GetWindsorContainer();
            // The false argument means the container, not outside code, manages the lifetime of
            // the instance that the factory creates.
            windsorContainer.Register(Component
                                          .For<IAccountRedirectionHandler>()
                                          .Named("accountsRedirectionHandler")
                                          .UsingFactoryMethod(() => new AccountRedirectionHandler(), false));

            // No lifestyle is given, so Windsor's default singleton applies, and the configuration
            // section is read once, on first resolution.
            windsorContainer.Register(Component
                                          .For<AccountRedirectionBL>()
                                          .Named("accountRedirectionConfiguration")
                                          .UsingFactoryMethod(() => new AccountRedirectionBL(), false));
        }

        public void PreRegisterComponents()
        {
         
        }

        public void PostRegisterComponents()
        {
         
        }

        static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }

    }
}
