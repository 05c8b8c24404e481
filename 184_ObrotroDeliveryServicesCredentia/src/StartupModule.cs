using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.CredentialWallet.Contract;
using Obrotro.DeliveryServices.Mvc;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Castle.Windsor;
using Obrotro.CloudServices.Ticketing.Api;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.CredentialWallet.Cloud
{
    /// <summary>
    /// Implement IStartupModule interface to register the cloud credential wallet module.
    /// </summary>
    public class StartupModule : IStartupModule
    {
        /// <summary>Name of component to be registered in the CredentialWallet.Cloud module.</summary>
        public const string CloudCredentialWalletName = "cloudCredentialWallet";

        /// <summary>
        /// This method initializes the module.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// This method registers the module components.
        /// </summary>
        public void RegisterComponents()
        {
            var container = GetWindsorContainer();

            // The wallet is resolved by this name, with its dependencies taken from the service
            // locator at creation time, so a missing ICloudCustomer or a blank customer id fails
            // when the wallet is resolved, not at registration.
            container.Register(Component.For<ICredentialWallet>()
                .Named(CloudCredentialWalletName)
                .UsingFactoryMethod(() => new CloudCredentialWallet(
                    ServiceLocation.GetInstance<ICloudCustomer>(),
                    ServiceLocation.GetInstance<ITicketingClient>("cloudTicketingClient")))
                .LifeStyle.PerWebRequestOrOverride());
        }

        /// <summary>
        /// This method is for performing run-before initializations.
        /// </summary>
        public void PreRegisterComponents()
        {
        }

        /// <summary>
        /// This method is for performing run-after initializations.
        /// </summary>
        public void PostRegisterComponents()
        {
        }

        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
