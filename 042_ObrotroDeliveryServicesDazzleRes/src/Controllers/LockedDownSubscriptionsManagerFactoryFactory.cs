namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Models.Data;

    /// <summary>
    /// The "lockedDownSubscriptionsManagerFactoryFactory" of a locked-down (mandatory) store: its managers are
    /// the read-only LockedDownSubscriptionsManager.
    /// </summary>
    public class LockedDownSubscriptionsManagerFactoryFactory : ISubscriptionsManagerFactoryFactory
    {
        public ISubscriptionsManagerFactory Create()
        {
            return new LockedDownSubscriptionsManagerFactory();
        }

        private class LockedDownSubscriptionsManagerFactory : ISubscriptionsManagerFactory
        {
            public ISubscriptionsManager Create()
            {
                return new LockedDownSubscriptionsManager();
            }
        }
    }
}
