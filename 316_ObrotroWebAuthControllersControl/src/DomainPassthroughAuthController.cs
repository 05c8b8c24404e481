namespace Obrotro.Web.AuthControllers.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Principal;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Obrotro.Web.DeliveryServicesProxy;
    using Obrotro.Web.DeliveryServicesProxy.Config.Server;

    /// <summary>
    /// Controller for receiving the Domain Pass-through authentication method
    /// </summary>
    public class DomainPassthroughAuthController : WebServerAuthBaseController
    {
        /// <summary>
        /// Performs the Default Domain Pass-through authentication from the user, then gets the AM to
        /// assemble the services and security tokens.
        /// </summary>
        /// <returns>Redirects to either the success or the failure application entry points.</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Login()
        {
            try
            {
                // Fails when the request is not Windows-authenticated, or when the identity has no
                // SID.
                WindowsIdentity windowsIdentity = this.User.Identity as WindowsIdentity;
                var authMethodstoInclude = DeliveryServicesProxy.ConfigLoader.Configuration.GetServerSettings().Authentication.AuthMethods.ToAuthMethodList();

                // The configuration is checked again here, so pass-through is refused even if the
                // URL is called directly while the method is not offered.
                if (windowsIdentity == null
                    || windowsIdentity.User == null
                    || !authMethodstoInclude.Contains(AuthenticationMethod.IntegratedWindows))
                {
                    return this.SetupAuthFailureView();
                }

                // A null group list becomes an empty array, so a SID claim is still built with no
                // groups.
                var groupSIDs = windowsIdentity.Groups != null ? windowsIdentity.Groups.Select(sid => sid.Value).ToArray() : new string[0];

                return this.Login(windowsIdentity.Name, windowsIdentity.User.Value, groupSIDs);
            }
            catch (Exception ex)
            {
                Logger.LogGeneralFailureDuringAuthentication(ex);
                return this.SetupAuthFailureView();
            }
        }

        protected override string AuthMethodName
        {
            get
            {
                // This value becomes the identity's authentication type in the principal built by
                // the base class.
                return "IntegratedWindows";
            }
        }

        protected override AuthenticationMethod AuthMethod
        {
            get
            {
                return AuthenticationMethod.IntegratedWindows;
            }
        }

        /// <summary>
        /// Gets the claims we need about this specific web server for the security token
        /// </summary>
        /// <param name="service">The token service we are working with. May be used to help populate auth token claims.</param>
        /// <returns>The claims to populate the security token with</returns>
        protected override List<Claim> GetClaims(ITokenService service)
        {
            // The user and group SID claim added by the base class is the only claim this method
            // needs.
            return new List<Claim>();
        }
    }
}
