/*
 * Configuration for one token service: id, display name, relying party settings, trusted issuer
 * settings, and the allowed audience URIs.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces
{
    using System;
    using System.Collections.Generic;

    public interface ITokenServiceSettings
    {
        string Id { get; }

        string DisplayName { get; }

        IRelyingPartiesSettings RelyingPartySettings { get; }

        ITrustedIssuersSettings TrustedIssuerSettings { get; }

        IList<Uri> AllowedAudienceSettings { get; }
    }
}
