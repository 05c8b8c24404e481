/*
 * Read-only view of a client's device ID, name and address.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects
{
    public interface IClientParameters
    {
        string DeviceId { get; }

        string ClientName { get; }

        string ClientAddress { get; }
    }
}
