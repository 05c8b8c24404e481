/*
 * Declares a read-write cloud customer property for implementing types.
 */
namespace Obrotro.DeliveryServices.CloudServices.Interfaces
{
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public interface ISFConfigConsumer
    {
        ICloudCustomer CloudCustomerData { get; set; }
    }
}
