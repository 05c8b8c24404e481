/*
 * Instance class that meets IDelegatedTokenClient by passing each call to the static
 * DelegatedTokenClient, so code can hold the interface instead of the static class.
 */
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServicesClients.Utilities;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Security
{
    public class DelegatedTokenClientWrapper : IDelegatedTokenClient
    {
        public string GetDelegatedToken(ObneZoChallenge providerAuthChallenge,IClaimsPrincipal claimsPrincipal)
        {
            return DelegatedTokenClient.GetDelegatedToken(providerAuthChallenge, claimsPrincipal);
        }

        public async Task<string> GetDelegatedTokenAsync(ObneZoChallenge providerAuthChallenge,IClaimsPrincipal claimsPrincipal)
        {
            // Awaits the static call, so its ArgumentNullException or
            // DelegatedTokenClientException comes out through the returned task.
            return await DelegatedTokenClient.GetDelegatedTokenAsync(providerAuthChallenge, claimsPrincipal);
        }
    }
}
