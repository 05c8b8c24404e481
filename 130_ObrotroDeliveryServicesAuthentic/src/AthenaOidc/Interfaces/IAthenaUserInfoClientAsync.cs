/*
 * Contract for asynchronously fetching user information with an access token, exposing the
 * discovery document the client works from.
 */
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Discovery;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Models;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Interfaces
{
    public interface IAthenaUserInfoClientAsync
    {
        AthenaOidcDiscovery OidcDiscovery { get; }
        Task<AthenaUserInfo> GetAthenaUserInfo(string accessToken);
    }
}
