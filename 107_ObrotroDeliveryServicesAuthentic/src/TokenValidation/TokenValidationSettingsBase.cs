using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation
{
    /// <summary>
    /// Settings of one token validation service, filled from its configuration element.
    /// </summary>
    public class TokenValidationServiceSettingsBase : ITokenValidationServiceSettings
    {
        public string Id { get; set; }

        public string VerifyingTokenServiceId { get; set; }

        public IList<string> AllowedClaimTypes { get; set; }
    }

    /// <summary>
    /// The token validation services, keyed by id.
    /// </summary>
    public class TokenValidationManagerSettingsBase : ITokenValidationManagerSettings
    {
        public IDictionary<string, ITokenValidationServiceSettings> ValidationServices { get; set; }
    }
}
