using System.Threading.Tasks;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource.Security
{
    /// <summary>
    /// Instance-based access to delegated token requests, so callers can depend on an interface
    /// instead of the static client.
    /// </summary>
    public interface IDelegatedTokenClient
    {
        /// <summary>
        /// Gets the delegated token.
        /// </summary>
        /// <param name="providerAuthChallenge">The provider authentication challenge.</param>
        /// <param name="claimsPrincipal">The claims principal.</param>
        /// <returns></returns>
        string GetDelegatedToken(ObneZoChallenge providerAuthChallenge, IClaimsPrincipal claimsPrincipal);

        /// <summary>
        /// Gets the delegated token.
        /// </summary>
        /// <param name="providerAuthChallenge">The provider authentication challenge.</param>
        /// <param name="claimsPrincipal">The claims principal.</param>
        /// <returns></returns>
        Task<string> GetDelegatedTokenAsync(ObneZoChallenge providerAuthChallenge, IClaimsPrincipal claimsPrincipal);
    }
}
