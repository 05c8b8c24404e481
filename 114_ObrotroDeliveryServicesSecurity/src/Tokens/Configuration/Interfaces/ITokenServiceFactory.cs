/*
 * Builds a token service from its settings, passing it the certificate manager and the claims
 * principal factory it works with.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces
{
    using Certificates.Interfaces;
    using Claims.Interfaces;
    using Security.Tokens.Interfaces;

    public interface ITokenServiceFactory
    {
        ITokenService CreateTokenService(ITokenServiceSettings tokenServiceSetting, ICertificateManager certificateManager, IClaimsPrincipalFactory claimsPrincipalFactory);
    }
}
