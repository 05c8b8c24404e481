using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.Web.Proxy.Utilities;

namespace Obrotro.Web.Proxy.Filters
{
    /// <summary>
    /// This class is used to create/read/validate a CSRF value saved on the current session.
    /// It handles inserting/retrieving the expected value from the request header for any subsequent HTTP request
    /// 
    /// Provides two mechanisms to protect against Cross Site Request Forgery
    /// 1)  Persists a random value to the user session and ensures that it is passed back in a header or query string
    /// 2)  Ensures the session value is passed back in a '_cs' query string or form field, as sent by a 'bouncepage'
    /// </summary>
    public class CsrfToken
    {
        public static string[] ExcludedUserAgents = new string[] { };
        private static List<string> ExcludedUserRequests = new List<string> { "ServiceRecord/GetDocument", "Resources/LaunchIca", "Sessions/LaunchIca" };
        protected static readonly TraceSource FiltersTraceSource = new TraceSource("Obrotro.Web.DeliveryServicesProxy.Filters");
        protected const string NAME = "CsrfToken";
        private const string HEADER_NAME = "Csrf-Token";
        private const string BOUNCE_NAME = "_cs";
        /// <summary>
        /// Create a random value and save it to the http session
        /// </summary>
        protected static string CreateAndSetCookie(HttpContextBase httpContext)
        {
            string randomValue = RandomString.Create();

            httpContext.Session[NAME] = randomValue;
            CookieHelper.CreateSessionCookie(httpContext, NAME, randomValue, false);
            return randomValue;
        }

        /// <summary>
        /// Get the CSRF token
        /// </summary>
        /// <param name="httpContext"></param>
        /// <returns>The unique CSRF token created for the current user session</returns>
        public static string Get(HttpContextBase httpContext)
        {
            return httpContext.Session[NAME] as string;
        }

        /// <summary>
        /// Make this verification token expire
        /// </summary>
        /// <param name="httpContext"></param>
        public static void Expire(HttpContextBase httpContext)
        {
            CookieHelper.Expire(httpContext, NAME);
        }

        /// <summary>
        /// Verify the incoming request's CSRF token matches session value
        /// If allowPost is true, the token is read from the '_cs' query string (GET) or form value (POST)
        /// instead of the header
        /// </summary>
        /// <param name="allowPost">Whether the bounce page token should be verified instead of the header token</param>
        public static bool Verify(HttpContextBase httpContext, bool allowPost)
        {
            if (ShouldIgnoreValidation(httpContext))
            {
                return true;
            }

            string sessionToken = (string)httpContext.Session[NAME];
            string submittedToken = allowPost ? GetBouncePageCsrfTokenFromRequest(httpContext) : GetCsrfTokenFromRequest(httpContext);

            FiltersTraceSource.TraceInformation("Verify: called");

            if (sessionToken == null && IsCsrfProtectionEnabled(httpContext))
            {
                //  CSRF value missing from the session, create a new one rather than report a security error.
                CreateAndSetCookie(httpContext);
                return true;
            }

            return sessionToken == submittedToken;
        }

        private static bool ShouldIgnoreValidation(HttpContextBase httpContext)
        {
            if (!httpContext.Request.HttpMethod.ToUpper().Equals("GET") || httpContext.Request.RequestContext.RouteData == null)
            {
                return false;
            }

            bool continueWithTerminalRequest = false;

            var featureToggleState = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
            continueWithTerminalRequest = featureToggleState != null && featureToggleState.IsEnabled("Obrotro.DeliveryServices.WebUI.CsrfValidation.IgnoreOnSpecificRequests");

            if (continueWithTerminalRequest)
            {
                try
                {
                    var action = httpContext.Request.RequestContext.RouteData.GetRequiredString("action");

                    var controller = httpContext.Request.RequestContext.RouteData.GetRequiredString("controller");

                    if (string.IsNullOrEmpty(action) || string.IsNullOrEmpty(controller))
                    {
                        return false;
                    }

                    return ExcludedUserRequests.Exists(url => url.Equals(controller + "/" + action, StringComparison.OrdinalIgnoreCase));
                }
                catch {}
            }

            return false;
        }

        /// <summary>
        /// Verify the incoming request has the csrf token, which may be passed in either a header or a querystring in an HTTP GET
        /// </summary>
        /// <param name="httpContext">The incoming request http context</param>
        /// <returns>The observed CSRF token</returns>
        protected static string GetCsrfTokenFromRequest(HttpContextBase httpContext)
        {
            string submittedCsrfValue = httpContext.Request.Headers.Get(HEADER_NAME);

            if (submittedCsrfValue == null && httpContext.Request.HttpMethod.ToUpper() == "GET")
            {
                submittedCsrfValue = httpContext.Request.QueryString[NAME];
            }

            return submittedCsrfValue;
        }

        /// <summary>
        /// Verify the incoming request has the csrf token, which may be passed as a query string in an HTTP GET, or in a form field via POST.
        /// Regardless, the field is called _cs
        /// </summary>
        /// <param name="httpContext">The incoming request context</param>
        /// <returns>The observed CSRF token</returns>
        private static string GetBouncePageCsrfTokenFromRequest(HttpContextBase httpContext)
        {
            switch(httpContext.Request.HttpMethod.ToUpper())
            {
                case "GET":
                    return httpContext.Request.QueryString[BOUNCE_NAME];
                case "POST":
                    string[] formValues = httpContext.Request.Form.GetValues(BOUNCE_NAME);
                    if (formValues == null)
                        return null;
                    return formValues.FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Check if the user agent is allowed to be protected against CSRF 
        /// </summary>
        /// <param name="httpContext">The current request context</param>
        /// <returns>Whether or not protection is applicable</returns>
        protected static bool IsCsrfProtectionEnabled(HttpContextBase httpContext)
        {
            string userAgent = httpContext.Request.UserAgent;

            if (string.IsNullOrEmpty(userAgent))
            {
                return true;
            }

            foreach (var agent in ExcludedUserAgents)
            {
                if (!string.IsNullOrEmpty(agent) && Regex.IsMatch(userAgent, agent))
                    return false;
            }            

            return true;
        }
    }
}
