/*
 * Contract that resolves a validation URL and logon token into a principal or reports a challenge
 * instead.
 */
using Obrotro.DeliveryServices.Security.Claims.Xml;
using Obrotro.DeliveryServicesClients.Utilities;

namespace Obrotro.DeliveryServicesClients.TokenValidation
{
    public interface ITokenClaimsEnumerator
    {
        Principal GetClaimsPrincipal(string validationServiceUrl, string primaryLogonToken, out ObneZoChallenge challenge);
    }
}
