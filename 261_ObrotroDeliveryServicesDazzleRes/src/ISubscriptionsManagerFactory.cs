/*
 * Creates ISubscriptionsManager instances, which implement IDisposable.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    public interface ISubscriptionsManagerFactory
    {
        ISubscriptionsManager Create();
    }
}
