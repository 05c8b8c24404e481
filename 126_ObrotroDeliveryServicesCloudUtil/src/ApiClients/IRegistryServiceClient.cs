/*
 * Contract for posting a configuration change event for one customer to a registry service.
 */
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Events;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients
{
    public interface IRegistryServiceClient
    {
        Task CreateChangeEvent(string customerId, CcConfigurationChangeEvent resource);
    }
}
