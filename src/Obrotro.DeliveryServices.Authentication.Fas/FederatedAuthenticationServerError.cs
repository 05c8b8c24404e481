// The suite's own FAS client helpers: the fault reasons (FederatedAuthenticationServerFault.Reason) callers act on.
using Obrotro.Authentication.UserCredentialServices;

namespace Obrotro.DeliveryServices.Authentication.Fas
{
    public static class FederatedAuthenticationServerError
    {
        public const int ErrorInvalidIdentity = (int)FederatedAuthenticationServerFault.ReasonCode.InvalidUserPrincipalName;
        public const int ErrorNotAuthorized = (int)FederatedAuthenticationServerFault.ReasonCode.AccessDenied;
    }
}
