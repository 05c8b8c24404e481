/*
 * Maps string keys to token services, shares a single certificate manager and claims principal
 * factory, and finds the service responsible for a serialized token.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Interfaces
{
    using System.Collections.Generic;
    using Certificates.Interfaces;
    using Claims.Interfaces;


    public interface ITokenServices : IDictionary<string, ITokenService>
    {
        ICertificateManager CertificateManager { get; }

        IClaimsPrincipalFactory ClaimsPrincipalFactory { get; }

        ITokenService ServiceForToken(string serializedToken);
    }
}
