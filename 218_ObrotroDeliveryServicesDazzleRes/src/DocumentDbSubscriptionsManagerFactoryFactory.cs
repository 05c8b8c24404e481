/*
 * Creates DocumentDB subscription manager factories that all share the same id generator. Each
 * Create call builds a new factory, which rereads configuration and runs database initialization
 * again.
 */
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

namespace Obrotro.DeliveryServices.DazzleResources.SubscriptionDocDb
{
    /// <summary>
    /// The factory based on documentDb
    /// </summary>
    public class DocumentDbSubscriptionsManagerFactoryFactory : ISubscriptionsManagerFactoryFactory
    {
        private readonly IIdGenerator idGenerator;

        public DocumentDbSubscriptionsManagerFactoryFactory(IIdGenerator idGenerator)
        {
            this.idGenerator = idGenerator;
        }

        public ISubscriptionsManagerFactory Create()
        {
                return new DocumentDbSubscriptionsManagerFactory(this.idGenerator);
        }
    }
}
