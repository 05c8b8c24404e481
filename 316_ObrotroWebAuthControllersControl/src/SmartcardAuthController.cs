namespace Obrotro.Web.AuthControllers.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.Authentication.Kerberos;
    using Obrotro.DeliveryServices.Security.Authentication;
    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Security.Claims.Specializations;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.Web.DeliveryServicesProxy;
    using Obrotro.Web.DeliveryServicesProxy.Config.Server;
    using Obrotro.Web.Proxy.Utilities;

    /// <summary>
    /// Smartcard authentication controller.
    /// </summary>
    public class SmartcardAuthController : WebServerAuthBaseController
    {
        /// <summary>
        /// Gets a string containing the authentication method name.
        /// </summary>
        protected override string AuthMethodName
        {
            get { return "Kerberos"; }
        }

        /// <summary>
        /// Gets the authentication method.
        /// </summary>
        protected override AuthenticationMethod AuthMethod
        {
            get { return AuthenticationMethod.Certificate; }
        }

        /// <summary>
        /// Entry point method which records the clients X509 certificate in a claim and forwards login request to the web server
        /// </summary>
        /// <returns>ActionResult object</returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Login()
        {
            try
            {
                var authMethods = ConfigLoader.Configuration.GetServerSettings().Authentication.AuthMethods.ToAuthMethodList();
                if (this.Request.ClientCertificate == null || !this.Request.ClientCertificate.IsPresent || !authMethods.Contains(AuthenticationMethod.Certificate))
                {
                    return this.SetupAuthFailureView();
                }

                IKerberosAuthenticator kerberosAuthenticator = ServiceLocation.GetInstance<IKerberosAuthenticator>(
                        "delegatedKerberosAuthenticator");

                AuthenticationResult authenticationResult = kerberosAuthenticator.Authenticate(this.Request.ClientCertificate, null, null);
                if (!authenticationResult.IsSuccess())
                {
                    return this.SetupAuthFailureView();
                }

                // credentials get lost in simple SmartCard Authentication
                UserInfo userInfo = authenticationResult.UserInfo;
                return Login(userInfo.UserIdentity, userInfo.UserSecurityIdentifier, userInfo.Groups.ToArray());
            }
            catch (Exception exception)
            {
                AuthBaseController.Logger.LogGeneralFailureDuringAuthentication(exception);
            }

            return this.SetupAuthFailureView();
        }

        /// <summary>
        /// Gets the claim
        /// </summary>
        /// <param name="service">The <see cref="ITokenService"/>.</param>
        /// <returns>A <see cref="List{T}"/>.</returns>
        protected override List<Claim> GetClaims(ITokenService service)
        {
            List<Claim> claims = new List<Claim>
                {
                    HasClientCertificateClaim.CreateHasClientCertificateClaim(null, service.Id, service.Id, this.Request.ClientCertificate)
                };
            return claims;
        }
    }
}
