/*
 * Carries the caller's claims principal alongside an accounts request.
 */
using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.AccountsService
{
    public class AccountRequest
    {
        public IClaimsPrincipal ClaimsPrincipal { get; set; }
    }
}
