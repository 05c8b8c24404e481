/*
 * Contract for validating a token against an expected issuer, audience and signing certificate,
 * yielding a ClaimsPrincipal.
 */
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Interfaces
{
    public interface IAthenaTokenValidator
    {
        ClaimsPrincipal Validate(string token, string issuer, string audience, X509Certificate2 trustedSigner);
    }
}
