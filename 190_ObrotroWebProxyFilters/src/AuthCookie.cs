using System.Diagnostics;
using System.Web;
using Obrotro.Web.Proxy.Utilities;

namespace Obrotro.Web.Proxy.Filters
{
    /// <summary>
    /// A cookie that exists for the lifetime of a session.
    /// Uses a session based cookie and session variable to verify cookie
    /// Intended to prevent forceful browsing with cookies from old sessions
    /// </summary>
    public class AuthCookie
    {
        private const string NAME = "CtxsAuthId";

        private static readonly TraceSource FiltersTraceSource = new TraceSource("Obrotro.Web.DeliveryServicesProxy.Filters");

        /// <summary>
        /// Create a random value, save it to the http session and write it to a cookie
        /// </summary>
        public static void Set(HttpContextBase httpContext)
        {
            string value = RandomString.Create();
            CookieHelper.CreateSessionCookie(httpContext, NAME, value);
            httpContext.Session[NAME] = value;
        }

        /// <summary>
        /// Make this cookie expire
        /// </summary>
        public static void Expire(HttpContextBase httpContext)
        {
            CookieHelper.Expire(httpContext, NAME);
        }

        /// <summary>
        /// Make sure the value in the http session matches the auth cookie
        /// </summary>
        public static bool Verify(HttpContextBase httpContext)
        {
            string submitted = null;
            string sessionValue = (string)httpContext.Session[NAME];
            HttpCookie authCookie = httpContext.Request.Cookies[HttpUtility.UrlEncode(NAME)];
            if (authCookie != null)
            {
                submitted = HttpUtility.UrlDecode(authCookie.Value);
            }

            FiltersTraceSource.TraceInformation("Verify: called");

            return ((sessionValue == null) || (sessionValue == submitted));
        }
    }
}
