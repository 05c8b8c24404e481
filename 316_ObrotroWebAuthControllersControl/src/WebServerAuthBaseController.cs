/*
 * Base for controllers whose user was already authenticated by the web server. Login turns a name,
 * a user SID and group SIDs into a claims principal. It adds a SID claim and then the subclass's
 * claims from GetClaims, and passes the principal to the federated base login. AuthMethodName sets
 * the identity's authentication type.
 */
namespace Obrotro.Web.AuthControllers.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Security.Claims.Abstractions;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims.Specializations;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Obrotro.DeliveryServicesClients.Authentication.Exceptions;

    public abstract class WebServerAuthBaseController : FederatedAuthBaseController
    {
        [NonAction]
        public virtual ActionResult Login(string userName, string userSid, string[] groupSids)
        {
            var userIdentity = new IdentityBase(userName, this.AuthMethodName, true);

            // The SID claim comes first, and the subclass's claims from GetClaims are appended
            // after it.
            List<Claim> claims = new List<Claim> { SecurityIdentifierClaim.CreateSecurityIdentiferClaim((IClaimsPrincipal)null, TokenProducerService.Id, TokenProducerService.Id, userSid, groupSids) };

            claims.AddRange(this.GetClaims(this.TokenProducerService));

            var user = this.TokenProducerService.ClaimsPrincipalFactory.CreatePrincipal(userIdentity, claims);

            try
            {
                // Any exception from the base login gives the failure view, but only a
                // missing-session exception is logged here.
                return base.Login(user);
            }
            catch (Exception ex)
            {
                if (ex is NoSessionForAuthenticationException)
                {
                    Logger.LogNoSessionForAuthenticationFailure(ex);
                }

                return this.SetupAuthFailureView();
            }
        }

        protected abstract string AuthMethodName { get; }

        protected abstract List<Claim> GetClaims(ITokenService service);
    }
}
