/*
 * Declares the factory that makes an ICasTicketService from a claims principal and an
 * authentication token.
 */
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.Cas
{
    public interface ICasTicketServiceFactory
    {
        ICasTicketService Create(IClaimsPrincipal claimsPrincipal, IToken token);
    }
}
