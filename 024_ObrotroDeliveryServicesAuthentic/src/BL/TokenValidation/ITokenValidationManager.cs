namespace Obrotro.DeliveryServices.Authentication.Services.BL.TokenValidation
{
    using System.Collections.Generic;

    /// <summary>
    /// The configured token validation services, by id.
    /// </summary>
    public interface ITokenValidationManager
    {
        IDictionary<string, ITokenValidationService> TokenValidationServices { get; }
    }
}
