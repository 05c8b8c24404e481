/*
 * Write-side contract for store configuration within a shard: create, update or delete one store,
 * naming the shard and, except on create, the store ID.
 */
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Store;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients
{
    public interface IStoreMigrationServiceClient
    {
        Task CreateStoreAsync(string shardId, CcStoreConfiguration store);
        Task UpdateStoreAsync(string shardId, string storeId, CcStoreConfiguration store);
        Task DeleteStoreAsync(string shardId, string storeId);
    }
}
