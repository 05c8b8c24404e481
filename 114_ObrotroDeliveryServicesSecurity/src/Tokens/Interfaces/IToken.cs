/*
 * Issued token: owner, relying party, issuer, Start and Expiry times, claims principal, service
 * URL and required template. IsValid reports on the token, and Serialize produces its string form.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Interfaces
{
    using System;
    using Claims.Interfaces;

    public interface IToken
    {
        string Owner { get; }

        IRelyingParty RelyingParty { get; }

        ITrustedIssuer Issuer { get; }

        DateTime Expiry { get; }

        DateTime Start { get; }

        bool IsValid();

        string Serialize();

        IClaimsPrincipal Principal { get; }

        string ServiceUrl { get; }
        
        string RequiredTokenTemplate { get; }
    }
}
