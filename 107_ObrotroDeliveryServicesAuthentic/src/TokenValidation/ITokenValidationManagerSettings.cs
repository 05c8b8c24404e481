/*
 * Read-only contract exposing token validation service settings keyed by string.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation
{
    public interface ITokenValidationManagerSettings
    {
        IDictionary<string, ITokenValidationServiceSettings> ValidationServices { get; }
    }
}
