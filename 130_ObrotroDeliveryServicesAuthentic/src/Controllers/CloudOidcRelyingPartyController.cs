using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Models;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Conversation;
using Obrotro.DeliveryServices.Authentication.Cloud.Forms.Diagnostics;
using Obrotro.DeliveryServices.ServiceLocator;
using Newtonsoft.Json;
using System;
using System.Collections.Specialized;
using System.Web.Mvc;
using System.Web.SessionState;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.Controllers
{
    /// <summary>
    /// Represents a Obrotro Cloud (Athena OpenID Connection) Web View Controller.
    /// </summary>
    [ValidateInput(false)]
    [SessionState(SessionStateBehavior.Disabled)]
    public class CloudOidcRelyingPartyController : CloudWebViewController
    {
        public const string ControllerName = "CloudOidcRelyingParty";

        private AthenaOidcManager AthenaOidcManager { get; set; }

        public CloudOidcRelyingPartyController()
        {
            AthenaOidcManager = ServiceLocation.GetInstance<AthenaOidcManager>("CloudAthenaOidcManager");
        }

        /// <summary>
        /// Render the 'no page local auth' error message when the Athena OIDC manager does not have enough information or is not in a position to work.
        /// This is broken out so that derived classes can use it for checking preconditions specific to their implementation.
        /// </summary>
        /// <returns>Returns an action result for the error page</returns>
        protected override ActionResult StartAuthentication(string relayState)
        {
            // An unconfigured manager shows the error page in the web view rather than redirecting
            // to the provider.
            if (!AthenaOidcManager.IsConfiguredForCodeFlow)
            {
                return RenderWebViewError("CloudForms:SamlErrorIdPNotConfigured");
            }

            // The relay state is traced only when it is present, with its length shown before the
            // value.
            if (CloudFormsTracer.Tracer.TraceVerbose && relayState != null)
                CloudFormsTracer.Tracer.WriteVerbose("[RELAYSTATE] [{1}]{0} -->", relayState, relayState.Length);

            // The consumer address here must equal the RedirectUrl in GetFormsResponseData,
            // because the code is exchanged with that same redirect address.
            return GetRedirectActionResult(AthenaOidcManager.GetAthenaOidcAuthenticationRequestUri(GetConsumerAddress(HttpContext, ControllerName).ToString(), relayState));
        }

        /// <summary>
        /// Verify and process the Athena OIDC response data returned and return Webview Result XML, as a string.
        /// </summary>
        /// <param name="formData">The post data posted by the OIDC process.</param>
        /// <returns>Returns the xml string packet to be returned on success, Empty string on a failure.</returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        protected override string GetFormsResponseData(NameValueCollection formData)
        {
            // The authorization code is the only value used from the provider's post. A missing or
            // blank code means failure, which is signalled by an empty string.
            string authCode = formData["code"];

            if (String.IsNullOrWhiteSpace(authCode))
            {
                CloudFormsTracer.Tracer.WriteError("The OpenID Connect response did not contain an authorization code.");
                return String.Empty;
            }

            var athenaResult = new AthenaWebViewResult
            {
                Code = authCode,
                RedirectUrl = GetConsumerAddress(HttpContext, ControllerName).ToString()
            };

            return athenaResult.ToWebViewResult();
        }

        /// <summary>
        /// Retrieve the returned relay state from the post data returned from OIDC server. The relay state will relate to an OIDC conversation;
        /// containing reference / self-link and a continue endpoint URL.
        /// </summary>
        /// <param name="formData">The post data posted by the OIDC server to this endpoint .</param>
        /// <returns></returns>
        protected override string GetRelayState(NameValueCollection formData)
        {
            // The OpenID Connect "state" parameter carries the relay state back. It may be null.
            string relayState = formData["state"];

            if (CloudFormsTracer.Tracer.TraceVerbose && relayState != null)
            {
                CloudFormsTracer.Tracer.WriteVerbose("[RELAYSTATE] [{1}]{0} <--", relayState, relayState.Length);
            }

            return relayState;
        }
    }
}
