/*
 * Verification that accepts every token, used when no pre-authentication is needed, and overridden
 * when authentication is.
 */
using com.obrotro.authentication.tokens;
using PublicAPI.coreapi;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    public class AsyncSourceTokenVerificationBase : IAsyncSourceTokenVerification
    {
        public virtual bool ValidateToken(AccessToken token) { return true; }
    }
}
