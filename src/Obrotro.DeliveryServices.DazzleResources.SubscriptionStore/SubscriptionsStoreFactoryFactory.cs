// The suite's local subscriptions store factories (Obrotro.DeliveryServices.DazzleResources.SubscriptionStore, held by no
// part), written from 042's DazzleResourcesStartupModule: each manager is a client of the subscriptions store service.
namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionStore
{
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.SubscriptionsStore.Client;
    using Obrotro.DeliveryServices.SubscriptionsStore.Client.Configuration.Data;

    /// <summary>
    /// Chosen by the store's subscription factory name "subscriptionsStoreFactoryFactory".
    /// </summary>
    public class SubscriptionsStoreFactoryFactory : ISubscriptionsManagerFactoryFactory
    {
        private readonly ISubscriptionsStoreClientSettings clientSettings;

        public SubscriptionsStoreFactoryFactory(ISubscriptionsStoreClientSettings clientSettings)
        {
            this.clientSettings = clientSettings;
        }

        public ISubscriptionsManagerFactory Create()
        {
            return new SubscriptionsStoreFactory(this.clientSettings);
        }
    }

    /// <summary>
    /// Hands out a new store client for each manager asked for.
    /// </summary>
    public class SubscriptionsStoreFactory : ISubscriptionsManagerFactory
    {
        private readonly ISubscriptionsStoreClientSettings clientSettings;

        public SubscriptionsStoreFactory(ISubscriptionsStoreClientSettings clientSettings)
        {
            this.clientSettings = clientSettings;
        }

        public ISubscriptionsManager Create()
        {
            return new SubscriptionsStoreClient(this.clientSettings);
        }
    }
}
