namespace Obrotro.DeliveryServices.Authentication.Services.BL.TokenServices
{
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// The authentication service's token operations: issuing a token for a service to the holder of
    /// an authentication token, refreshing and destroying the service's own tokens.
    /// </summary>
    public interface ITokenServicesManager
    {
        ITokenService TokenService { get; }

        RequestTokenResponse RequestToken(RequestToken requestToken, IToken authenticationToken);

        RequestTokenResponse RefreshToken(RefreshToken refreshToken);

        DestroyTokenResponse DestroyToken(DestroyToken destroyToken);
    }
}
