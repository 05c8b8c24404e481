/*
 * Produces an HTTP 403 response that reports why single sign-on failed in a custom header, using
 * one of the reason constants below. It can also carry a URL-encoded authentication failure reason
 * in a second header, whose name comes from the Kerberos authenticator.
 */
using System.Net;
using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication.Kerberos;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Controllers.ActionResults
{
    public class GallaVikForbiddenActionResult : HttpStatusActionResult
    {
        public const string SsoReasonHeaderName = "X-Obrotro-SSOFailure-Reason";

        /// <summary>
        /// These are the reason codes sent as the SsoReasonHeaderName value, and callers pass one
        /// of them as ssoReason.
        /// </summary>
        public const string WrongAuthenticationScheme = "WrongAuthenticationScheme";
        public const string MissingRequiredAuthorizationHeaderKey = "MissingRequiredAuthorizationHeaderKey";
        public const string UnexpectedAuthorizationHeaderParameter = "UnexpectedAuthorizationHeaderParameter";
        public const string EmptyUsername = "EmptyUsername";
        public const string Unknown = "Unknown";
        public const string BadCredentials = "BadCredentials";
        public const string WebServiceCallbackFailed = "WebServiceCallbackFailed";
        public const string WebServiceCommsFailed = "WebServiceCommsFailed";
        public const string GatewayNotFound = "GatewayNotFound";

        public const string GatewayMisconfigured = "GatewayMisconfigured";

        public GallaVikForbiddenActionResult(string ssoReason, string authReason = null)
            : base(HttpStatusCode.Forbidden)
        {
            // A null or empty reason becomes Unknown, so a result built through this constructor
            // still sends a reason header.
            SsoFailureReason = string.IsNullOrEmpty(ssoReason) ? Unknown : ssoReason;
            AuthenticationFailureReason = authReason;
        }

        public string SsoFailureReason { get; protected set; }

        public string AuthenticationFailureReason { get; protected set; }

        public override void ExecuteResult(ControllerContext context)
        {
            // Sets the 403 status first, then adds the headers to the same response.
            base.ExecuteResult(context);

            if (!string.IsNullOrWhiteSpace(SsoFailureReason))
            {
                // add a custom header that explains the failure
                context.HttpContext.Response.Headers.Add(SsoReasonHeaderName, SsoFailureReason);
            }

            // add a custom header that explains the failure
            if (string.IsNullOrWhiteSpace(AuthenticationFailureReason))
                return;

            // Encoding keeps characters a header cannot carry out of the value; for example,
            // spaces become plus signs, so 'bad password' is sent as 'bad+password'.
            var escaped = HttpUtility.UrlEncode(AuthenticationFailureReason);
            if (!string.IsNullOrWhiteSpace(escaped))
                context.HttpContext.Response.Headers.Add(KerberosAuthenticator.AuthenticationFailureHeaderName, escaped);
        }
        
        public override string ToString()
        {
            return string.Format("{0}({1}, '{2}', '{3}')", "GallaVikForbiddenActionResult", StatusCode, SsoFailureReason, AuthenticationFailureReason);
        }
    }
}
