using System;
using System.Web;
using System.Web.Mvc;
using Obrotro.Web.Proxy.Utilities;

namespace Obrotro.Web.Proxy.Filters
{
    /// <summary>
    /// Interface for auth token providers. Consumers implement this in 
    /// conjunction with this class to perform force authentication
    /// </summary>
    public interface IAuthTokenProvider
    {
        string GetAuthToken();
    }

    /// <summary>
    /// Allows request to pass only if the controller's auth token provider supplies a token
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = true,
        AllowMultiple = false)]
    public class AuthTokenAttribute : AuthorizeAttribute
    {
        private IAuthTokenProvider _tokenProvider;

        public override void OnAuthorization(AuthorizationContext filterContext)
        {
            if (filterContext == null)
            {
                throw new ArgumentException("filterContext");
            }

            _tokenProvider = filterContext.Controller as IAuthTokenProvider;
            if (_tokenProvider == null)
            {
                throw new ArgumentException("filterContext.Controller");
            }

            // Base OnAuthorization will invoke our override of AuthorizeCore to enforce authorization
            base.OnAuthorization(filterContext);
        }

        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            if (httpContext == null)
            {
                throw new ArgumentException("httpContext");
            }

            string authToken = _tokenProvider.GetAuthToken();

            return authToken != null;
        }

        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            filterContext.Result = new HttpStatusActionResult(System.Net.HttpStatusCode.Forbidden);
        }
    }
}
