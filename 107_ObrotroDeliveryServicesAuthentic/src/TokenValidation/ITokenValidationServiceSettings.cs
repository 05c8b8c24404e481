/*
 * Read-only settings for one validation service: id, verifying token service id, allowed claim
 * types.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation
{
    public interface ITokenValidationServiceSettings
    {
        string Id { get; }

        string VerifyingTokenServiceId { get; }

        IList<string> AllowedClaimTypes { get; }
    }
}
