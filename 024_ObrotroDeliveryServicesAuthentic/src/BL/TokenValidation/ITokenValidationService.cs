namespace Obrotro.DeliveryServices.Authentication.Services.BL.TokenValidation
{
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// Validates tokens with its verifying token service and hands back the claims it allows.
    /// </summary>
    public interface ITokenValidationService
    {
        string Id { get; }

        ITokenService VerifyingTokenService { get; }

        IClaimsPrincipal FilterClaims(IClaimsPrincipal claimsPrincipal);
    }
}
