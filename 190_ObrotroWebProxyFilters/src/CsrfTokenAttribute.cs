using System;
using System.Net;
using System.Web;
using System.Web.Mvc;
using Obrotro.Web.Proxy.Utilities;

namespace Obrotro.Web.Proxy.Filters
{
    /// <summary>
    /// Allows request to pass only if the value submitted as a request header matching the CsrfToken
    /// for the current session is present
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class CsrfTokenAttribute : AuthorizeAttribute
    {
        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            if (httpContext == null)
                throw new ArgumentException("httpContext");

            return CsrfToken.Verify(httpContext, false);
        }

        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            filterContext.Result = new HttpStatusActionResult(HttpStatusCode.Forbidden);
        }
    }

    /// <summary>
    /// Allows request to pass only if the '_cs' query string (GET) or form value (POST)
    /// matches the CsrfToken for the current session
    /// </summary>
    /// <remarks>
    /// This prevents Cross-site request forgery (for GET or POST)
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class PostParameterCsrfTokenAttribute : CsrfTokenAttribute
    {
        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            if (httpContext == null)
                throw new ArgumentException("httpContext");

            return CsrfToken.Verify(httpContext, true);
        }
    }
}
