/*
 * Contract for asynchronously fetching a JSON Web Key Set from the given endpoint, returned as
 * JsonWebKeys.
 */
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Discovery;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Interfaces
{
    public interface IJwksClientAsync
    {
        Task<JsonWebKeys> GetJwks(string jwksEndpoint);
    }
}
