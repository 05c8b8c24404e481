/*
 * Contract for redeeming an authorization code and redirect URI for an AthenaToken, exposing the
 * discovery document and client settings the redemption uses.
 */
using System.Threading.Tasks;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration.Athena;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Discovery;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Models;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Interfaces
{
    public interface IAthenaTokenClientAsync
    {
        AthenaOidcDiscovery OidcDiscovery { get; }
        AthenaClientSettings ClientSettings { get; }
        /// <summary>
        /// AthenaTokenClientAsync returns null here on unsupported authentication, a failed status
        /// or an empty body.
        /// </summary>
        Task<AthenaToken> GetAthenaToken(string redirectUri, string code);
    }
}
