using System;
using System.Net;
using System.Web;
using System.Web.Mvc;
using Obrotro.Web.Proxy.Utilities;

namespace Obrotro.Web.Proxy.Filters
{
    /// <summary>
    /// Enable or disable HTTPS using headers. Overrides HTTPOnly web.config setting
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true,
        AllowMultiple = false)]
    public class IsUsingHttpsAttribute : AuthorizeAttribute
    {
        public const string HeaderName = "X-Obrotro-IsUsingHTTPS";
        public const string HeaderValue_Yes = "Yes";
        public const string HeaderValue_No = "No";

        public const string QueryStringParamName = "IsUsingHttps";

        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            if (httpContext == null) throw new ArgumentException("httpContext");

            // Only allow request if header is present
            string submittedValue = GetIsUsingHttpsFromRequest(httpContext.Request);

            return submittedValue != null
              && (submittedValue.Equals(HeaderValue_Yes, StringComparison.OrdinalIgnoreCase)
                || submittedValue.Equals(HeaderValue_No, StringComparison.OrdinalIgnoreCase));
        }

        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            filterContext.Result = new HttpStatusActionResult(HttpStatusCode.Forbidden);
        }

        /// <summary>
        /// Allow EITHER a header or query string approach to setting whether HTTPS is used.
        /// </summary>
        /// <param name="request"></param>
        public static string GetIsUsingHttpsFromRequest(HttpRequestBase request)
        {
            string submittedValue = request.Headers[HeaderName];
            if (submittedValue == null && request.HttpMethod.ToUpper() == "GET")
            {
                //Manage https is setting as querystring param as well
                submittedValue = request.QueryString[QueryStringParamName];
            }

            return submittedValue;
        }
    }
}
