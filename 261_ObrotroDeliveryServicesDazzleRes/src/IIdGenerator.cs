/*
 * Contract for generating a string identifier from a requested length.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    public interface IIdGenerator
    {
        string GenerateId(int length);
    }
}
