/*
 * Produces an ISubscriptionsManagerFactory, which in turn creates subscription managers.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    public interface ISubscriptionsManagerFactoryFactory
    {
        ISubscriptionsManagerFactory Create();
    }
}
