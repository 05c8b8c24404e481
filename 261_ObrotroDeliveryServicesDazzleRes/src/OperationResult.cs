/*
 * Outcome codes returned by the remove and update operations of ISubscriptionsManager.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    public enum OperationResult
    {
        Success,
        Missing,
        AlreadyExists
    }
}
