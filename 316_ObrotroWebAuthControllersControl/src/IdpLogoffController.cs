/*
 * Handles logoff for sessions whose identity provider supplied a web logoff URL. The AuthManager's
 * logoff information is read, the session is terminated, and the browser is redirected to that
 * URL. A missing URL or any exception results in HTTP 500.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Web.Mvc;
using Obrotro.Web.AuthControllers.Helpers;
using Obrotro.Web.AuthControllers.Logging;
using Obrotro.Web.AuthenticationManager;
using Obrotro.Web.Proxy.Filters;
using Obrotro.Web.Proxy.Utilities;

namespace Obrotro.Web.AuthControllers.Controllers
{
    /// <summary>
    /// Declares the controller directly on Controller, with its own trace source, logger and
    /// session id helper instead of inherited ones.
    /// </summary>
    [OutputCache(CacheProfile = "NoCache")]
    [AuthManagerConsumer]
    [EncodingFilter]
    [Localizable(false)]
    public class IdpLogoffController : Controller, IAuthManagerConsumer
    {
        /// <summary>
        /// Static, so every instance shares one trace source and one logger.
        /// </summary>
        protected static readonly TraceSource AuthTraceSource = new TraceSource("Obrotro.Web.DeliveryServicesProxy.Authentication");
        protected static readonly AuthManagerLogger Logger = new AuthManagerLogger(AuthTraceSource);

        public AuthManager AuthManager { get; set; }

        /// <summary>
        /// Performs the logoff for user. The logon must be performed using a method that returns an <see cref="PrimaryAccessToken"/>. The
        /// cookie has to be sent in the request. <seealso cref="AuthCookieAttribute"/>
        /// </summary>
        /// <returns>Returns an <see cref="ActionResult"/>.</returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [AuthCookie]
        public ActionResult Logoff()
        {
            try
            {
                AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, this.SessionId + ": IDP Logoff: called");

                var logoffInformation = AuthManager.LogoffInformation;
                // A null object or a blank URL is treated as an error. The exception is caught
                // below and becomes a 500 response.
                if (logoffInformation == null || string.IsNullOrWhiteSpace(logoffInformation.WebLogoffUrl))
                {
                    throw new Exception("IDP Logoff called with empty / null logoff URL in session.");
                }

                // The logoff information was read into a local first, so the redirect uses the URL
                // from before the session is terminated.
                AuthManager.TerminateSession(this.HttpContext);

                AuthTraceSource.TraceEvent(TraceEventType.Verbose, 0, this.SessionId + ": IDP Logoff: exiting.");
                return new AuthenticationLogoffIdpRedirectActionResult(logoffInformation.WebLogoffUrl);
            }
            catch (Exception ex)
            {
                Logger.LogLogoffFailure(ex);
                return new HttpStatusActionResult(HttpStatusCode.InternalServerError);
            }
        }

        protected string SessionId
        {
            get
            {
                // Trace messages use a placeholder when there is no session.
                return HttpContext.Session != null ? HttpContext.Session.SessionID : "no session Id:";
            }
        }

        /// <summary>
        /// Get the relative url of the idp logoff endpoint.
        /// </summary>
        public static string GetRelativeIdpLoggoffEndpointUrl()
        {
            // The controller name without its Controller suffix, then the Logoff action, in the
            // standard MVC controller/action path form.
            return "IdpLogoff/Logoff";
        }
    }
}
