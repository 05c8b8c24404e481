/*
 * An HTTP 403 result that, after the base result has run, adds the Kerberos authenticator's
 * failure header carrying the URL-encoded reason when one is given.
 */
using System.Net;
using System.Web;
using System.Web.Mvc;
using Obrotro.DeliveryServices.Authentication;
using Obrotro.DeliveryServices.Authentication.Kerberos;
using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;

namespace Obrotro.DeliveryServices.Authentication.Certificate.Controllers
{
    public class CertificateForbiddenActionResult : HttpStatusActionResult
    {
        public CertificateForbiddenActionResult(string authReason = null)
            : base(HttpStatusCode.Forbidden)
        {
            AuthenticationFailureReason = authReason;
        }

        public string AuthenticationFailureReason { get; protected set; }

        /// <summary>
        /// The header is added only when both the raw reason and its encoded form are non-blank.
        /// UrlEncode turns spaces into '+' and percent-escapes non-ASCII characters from localized
        /// messages.
        /// </summary>
        public override void ExecuteResult(ControllerContext context)
        {
            base.ExecuteResult(context);

            // Add an HTTP response header indicating the authentication failure reason (when provided)
            if (string.IsNullOrWhiteSpace(AuthenticationFailureReason))
            {
                return;
            }

            string encodedFailureReason = HttpUtility.UrlEncode(AuthenticationFailureReason);
            if (!string.IsNullOrWhiteSpace(encodedFailureReason))
            {
                context.HttpContext.Response.Headers.Add(KerberosAuthenticator.AuthenticationFailureHeaderName, encodedFailureReason);
            }
        }

        /// <summary>
        /// Shows the status code and reason for diagnostics; a null reason prints as empty quotes.
        /// </summary>
        public override string ToString()
        {
            return string.Format("CertificateForbiddenActionResult({0}, '{1}')", StatusCode, AuthenticationFailureReason);
        }
    }
}
