/*
 * Registers the subscription store components in the shared Windsor container at startup. It adds
 * a named random id generator. For each service control setting whose name also appears in the
 * store dictionary settings, it adds a named IWcfServiceControl that creates a
 * SubscriptionStoreServiceService on demand.
 */
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.SubscriptionsStore.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.ServiceLocator;
using Castle.Windsor;
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.SubscriptionsStore.Configuration.Factories;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace Obrotro.DeliveryServices.SubscriptionsStore
{
    public class SubscriptionStoresStartupModule : IStartupModule
    {
        public void RegisterComponents()
        {
            var container = GetWindsorContainer();
            // Registered under a name so that components can ask for this generator by name.
            container.Register(Component.For<IIdGenerator>().Named("subscriptionsIdGenerator").ImplementedBy<CryptoServiceProviderRandomIdGenerator>());

            var storeSettings = new SubscriptionStoresSettingsConfigurationParser().CreateSubscriptionStoresSettings();
            var servicesSetting = ServiceLocation.GetInstance<ServiceControlsSettings>();
            foreach (var settings in servicesSetting)
            {
                var subscriptionStoreName = settings.Name;
                // A service setting with no matching store dictionary entry is skipped without any
                // message.
                if (storeSettings.DictionarySettings.ContainsKey(subscriptionStoreName))
                {
                    // The factory runs only when the container resolves the name. Because foreach
                    // gives each pass its own variable, each lambda keeps its own name and
                    // settings.
                    container.Register(
                      Component.For<IWcfServiceControl>()
                      .Named(subscriptionStoreName)
                      .UsingFactoryMethod(
                      () => new SubscriptionStoreServiceService(subscriptionStoreName, storeSettings.DictionarySettings[subscriptionStoreName], settings)));
                }
            }
        }

        public void PreRegisterComponents()
        {
        }

        public void PostRegisterComponents()
        {

        }

        /// <summary>
        /// Uses the container held by the global Windsor service locator, so that locator must be
        /// initialized before RegisterComponents runs.
        /// </summary>
        private static WindsorContainer GetWindsorContainer()
        {
            return WindsorServiceLocatorInitializer.Locator.Container;
        }
    }
}
