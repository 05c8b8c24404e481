/*
 * Removes stored passwords when a token is destroyed by deleting each hasPassword claim on the
 * token's principal, the same claim ExplicitBL.GetPassword reads.
 */
using Obrotro.DeliveryServices.Authentication.Services.Framework.TokenServices;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Core
{
    public class PasswordDestroyTokenAction : IDestroyTokenAction
    {
        public bool DestroyToken(IToken token)
        {
            // Returns false without acting when the principal or its claims are null or empty, and
            // true only when at least one hasPassword claim was found and deleted.
            if (token.Principal != null && token.Principal.Claims != null && token.Principal.Claims.Count > 0)
            {
                List<Claim> hasPasswordClaims = Claim.FindClaims(
                    token.Principal.Claims, "uri:obrotro.deliveryservices.claim.hasPassword");

                if (hasPasswordClaims != null && hasPasswordClaims.Count > 0)
                {
                    TraceHelper.Tracer.WriteVerbose("[PasswordDestroyTokenAction.DestroyToken] Deleting passwords held.");

                    foreach (Claim claim in hasPasswordClaims)
                    {
                        HasPasswordClaim.DeletePassword(claim);
                    }

                    return true;
                }
            }
            return false;
        }
    }
}
