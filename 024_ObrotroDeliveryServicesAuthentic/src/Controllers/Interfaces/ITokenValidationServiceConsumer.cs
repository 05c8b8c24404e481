namespace Obrotro.DeliveryServices.Authentication.Services.Controllers.Interfaces
{
    using Obrotro.DeliveryServices.Authentication.Services.BL.TokenValidation;

    /// <summary>
    /// A controller that the TokenValidationServiceAttribute hands the route's token validation service to.
    /// </summary>
    public interface ITokenValidationServiceConsumer
    {
        ITokenValidationService TokenValidationService { get; set; }
    }
}
