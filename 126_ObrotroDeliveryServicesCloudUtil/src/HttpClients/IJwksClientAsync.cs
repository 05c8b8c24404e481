/*
 * Fetches a JSON Web Key Set from the given endpoint and returns it as JsonWebKeys.
 */
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Jwks;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.HttpClients
{
    public interface IJwksClientAsync
    {
        Task<JsonWebKeys> GetJwks(string jwksEndpoint);
    }
}
