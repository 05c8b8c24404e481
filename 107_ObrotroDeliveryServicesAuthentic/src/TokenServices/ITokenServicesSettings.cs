/*
 * Read-only contract exposing a single token service identifier.
 */
namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenServices
{
    public interface ITokenServicesSettings
    {
        string TokenServiceId { get; }
    }
}
